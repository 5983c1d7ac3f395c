using UnityEngine;

/// <summary>
/// Keeps the materials its renderer starts with, so a car can switch to another look (reset
/// immunity, elimination) and back.
/// </summary>
public class MaterialCeeper : MonoBehaviour
{
    private Renderer myRenderer;
    private Material[] startingMaterials;

    private void Awake()
    {
        myRenderer = GetComponent<Renderer>();
        startingMaterials = myRenderer.sharedMaterials;
    }

    public void BackToStartingMaterials()
    {
        myRenderer.sharedMaterials = startingMaterials;
    }

    public void SwitchMaterialsTo(Material material)
    {
        Material[] materials = new Material[startingMaterials.Length];
        for (int i = 0; i < materials.Length; i++)
        {
            materials[i] = material;
        }
        myRenderer.sharedMaterials = materials;
    }
}
