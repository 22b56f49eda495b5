// Stand-in for TextMesh Pro (TMPro), written for this project from the calls the game makes. It is not
// TextMesh Pro itself: nothing is rendered; the text, its visible-character limit and its count are kept.
using System.Text.RegularExpressions;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>What the text parser found: characterCount is the visible characters, tags left out.</summary>
    public class TMP_TextInfo
    {
        public int characterCount;
    }

    /// <summary>Rich text: tags such as &lt;color=yellow&gt; and &lt;/size&gt; style the text and are not characters.</summary>
    public class TMP_Text : Graphic
    {
        static readonly Regex sTag = new Regex(
            @"<(#[0-9a-f]{3,8}|/?(b|i|u|s|color|size|alpha|mark|sup|sub|font|material|link|align|cspace|indent|line-height|line-indent|lowercase|uppercase|smallcaps|allcaps|margin|mspace|nobr|noparse|pos|rotate|space|style|voffset|width|gradient)(=[^<>]*)?)>",
            RegexOptions.IgnoreCase);

        string mText = "";
        readonly TMP_TextInfo mTextInfo = new TMP_TextInfo();

        public virtual string text { get => mText; set => mText = value ?? ""; }

        /// <summary>How many characters are shown; the rest stay hidden (typewriter effect).</summary>
        public int maxVisibleCharacters { get; set; } = 99999;

        public TMP_TextInfo textInfo
        {
            get { mTextInfo.characterCount = sTag.Replace(mText, "").Length; return mTextInfo; }
        }

        public void SetText(string sourceText) { text = sourceText; }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
