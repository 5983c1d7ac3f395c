using UnityEngine;

public class Singleton : MonoBehaviour
{
    public bool Created;

    /// <summary>
    /// Looks at every singleton sharing this name (a name lookup may return this object itself).
    /// One already created that is another object is destroyed, and this object persists only once.
    /// </summary>
    protected virtual void Awake()
    {
        foreach (Singleton look in FindObjectsOfType<Singleton>())
        {
            if(look.gameObject.name == gameObject.name && look.Created == true)
            {
                if(gameObject != look.gameObject)
                Destroy(look.gameObject);
            }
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
