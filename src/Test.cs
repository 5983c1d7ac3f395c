using UnityEngine;

public class Test : MonoBehaviour
{
    public GameObject testObject;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // The integer Range excludes its maximum, so x spans -20..19, y -15..14 and z 0..29.
            Vector3 pos = new Vector3(Random.Range(-20, 20), Random.Range(-15, 15), Random.Range(0, 30));//随机生成一个三维向量，表示被实例化物体的位置
            GameObject go = Instantiate(testObject, pos, Quaternion.identity);
            // Each spawned copy is destroyed after 5 seconds, so repeated presses don't pile up.
            Destroy(go, 5.0f);
        }
    }
}
