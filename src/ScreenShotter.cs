using UnityEngine;

public class ScreenShotter : MonoBehaviour
{

    public string FileName;
	// Use this for initialization
	void Start ()
    {
        // FileName never changes, so each capture overwrites the previous file.
        ScreenCapture.CaptureScreenshot(FileName);
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {

            ScreenCapture.CaptureScreenshot(FileName);

        }
	}
}
