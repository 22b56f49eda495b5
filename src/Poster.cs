using UnityEngine;

public class Poster : MonoBehaviour
{
    public Sprite[] posters;
    // Start is called before the first frame update
    void Start()
    {
        // Random.Range with int arguments excludes the max, so every index is valid. Needs a
        // non-empty array.
        GetComponent<SpriteRenderer>().sprite = posters[Random.Range(0, posters.Length)];
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
