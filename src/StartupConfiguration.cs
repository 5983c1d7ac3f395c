/*
 * A project asset, created from the editor menu, holding an ordered list of scene paths. Each path
 * carries a flag for whether that scene should become the active one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Startup Configuration
/// </summary>
[CreateAssetMenu(menuName = "SGP/Startup Configuration")]
public class StartupConfiguration : ScriptableObject {

    [System.Serializable]
    public class StartupScene
    {
        public string ScenePath;
        public bool MakeActive;
    }

    public List<StartupScene> ScenesToLoad;
}
