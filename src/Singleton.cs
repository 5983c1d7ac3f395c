using UnityEngine;

public class Singleton : MonoBehaviour
{
    public bool Created;

    /// <summary>
    /// Finds the first object sharing this name. If it is already created and is another object, it
    /// is destroyed, and this object persists only once.
    /// </summary>
    protected virtual void Awake()
    {
        GameObject look = GameObject.Find(gameObject.name);
        if(look.GetComponent<Singleton>().Created == true)
        {
            if(gameObject != look)
            Destroy(look);
        }


        if (Created == false)
        {
            DontDestroyOnLoad(gameObject);
            Created = true;
        }
        
        else if(Created == true)
        {
            Destroy(gameObject);
        }
    }
}
