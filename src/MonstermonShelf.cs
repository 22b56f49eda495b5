/*
 * At scene start, each of the 50 shelf cards the save file does not mark as owned is tinted dark
 * grey.
 */
using UnityEngine;

public class MonstermonShelf : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        SaveData f = EnvironmentController.Instance.saveFile;
        Color c = new Color(0.25f, 0.25f, 0.25f);
        
        for (int i = 0; i < 50; i++) {
            if (!f.Monstermon[i]) {
                // Card i sits in row i / 10 at column i % 10. For example, i = 23 is child 2,
                // grandchild 3.
                transform.GetChild(i / 10).GetChild(i % 10).GetComponent<SpriteRenderer>().color = c;
            }
        }
    }

    
}
