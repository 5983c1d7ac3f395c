/*
 * Marks a car for the minimap, supplying the sprite and colors that MiniMap uses for its icon and
 * receiving that icon's Image.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Vehicles.Car;

public class MiniMapWorldObject : MonoBehaviour
{
    [SerializeField] private bool isPlayer;

    private int ownerCarID;
    private CarController car;

    public Color IconColor = Color.white;
    public Color PlayerIconColor = Color.green;

    public Sprite Icon;

    public Image IconImage;

    private void Awake()
    {
        car = GetComponent<CarController>();
    }

    private void Start()
    {
        // Requires a CarController on the same object, because Awake looks it up here.
        ownerCarID = car.CarID;
    }

    public void SetColor(Color newColor)
    {
        // IconImage stays null until MiniMap registers this object.
        IconImage.color = newColor;
    }
}
