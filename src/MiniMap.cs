/*
 * Draws a player-centred, rotating minimap in the UI. RegisterEnviroMap sets the background sprite
 * and builds a world-to-map matrix. RegisterMiniMapWorldObject creates one icon per tracked object
 * and keeps each pair in a dictionary. On every SGP.TickingMachine tick, from Start until
 * OnDestroy, each icon moves to its mapped position, the viewport turns with the player's heading,
 * and the background shifts so the player stays centred. Until RegisterEnviroMap runs, the matrix
 * is the default all-zero Matrix4x4, so every icon maps to (0, 0).
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MiniMap : MonoBehaviour
{
    [SerializeField] RectTransform contentRectTransform;
    [SerializeField] RectTransform mapBG;
    [SerializeField] RectTransform viewport;
    [SerializeField] Image mapBG_Image;
    [SerializeField] MiniMapIcon miniMapIconPrefab;
    Matrix4x4 transformationMatrix;
    /// <summary>
    /// Maps each tracked world object to its icon; registering the same object again replaces its
    /// entry.
    /// </summary>
    Dictionary<MiniMapWorldObject, MiniMapIcon> miniMapWorldObjectsLookup = new Dictionary<MiniMapWorldObject, MiniMapIcon>();

    private void Start()
    {
        SGP.TickingMachine.Tick += Tick;
    }

    private void OnDestroy()
    {
        SGP.TickingMachine.Tick -= Tick;
    }

    /// <summary>
    /// Icons are moved first so that centering uses the player icon's position from this tick.
    /// </summary>
    private void Tick(float DeltaTime)
    {
        UpdateMiniMapIcons();
        CenterMiniMapOnPlayer();
    }

    public void RegisterEnviroMap(Sprite layout, Vector2 WorldMapSize, Vector2 MapPositionPivot, float MapScalePivot)
    {
        mapBG_Image.sprite = layout;
        mapBG_Image.rectTransform.anchoredPosition = MapPositionPivot;
        // The background is sized as a square, with MapScalePivot on both sides.
        mapBG_Image.rectTransform.sizeDelta = new Vector2(MapScalePivot, MapScalePivot);
        CalculateTransformationMatrix(WorldMapSize);
    }

    /// <summary>
    /// The most recently registered object with isPlayer set; while it is null, centering is
    /// skipped.
    /// </summary>
    MiniMapIcon playerMiniMapIcon;

    public void RegisterMiniMapWorldObject(MiniMapWorldObject miniMapWorldObject, bool isPlayer = false)
    {
        MiniMapIcon miniMapIcon = Instantiate(miniMapIconPrefab);
        miniMapIcon.transform.SetParent(contentRectTransform);

        // SetParent keeps the world position by default, so the local position and scale are reset
        // to start the icon at the content origin at unit scale.
        miniMapIcon.transform.localPosition = new Vector3(0, 0, 0);
        miniMapIcon.transform.localScale = new Vector3(1, 1, 1);

        miniMapIcon.SetIcon(miniMapWorldObject.Icon);
        // The world object keeps the icon's Image so that its own SetColor can recolor the icon
        // later.
        miniMapWorldObject.IconImage = miniMapIcon.Image;

        if(isPlayer)
        {
            miniMapIcon.SetColor(miniMapWorldObject.PlayerIconColor);
        }
        else
        {
            miniMapIcon.SetColor(miniMapWorldObject.IconColor);
        }

        miniMapWorldObjectsLookup[miniMapWorldObject] = miniMapIcon;

        if (isPlayer == true)
        {
            playerMiniMapIcon = miniMapIcon;
        }
    }

    /// <summary>
    /// Only hides the icon; the dictionary entry remains, so the icon is still repositioned on each
    /// tick.
    /// </summary>
    public void DestroyCorrespondingMiniMapIcon(MiniMapWorldObject miniMapWorldObject)
    {
        MiniMapIcon miniMapIcon;
        if(miniMapWorldObjectsLookup.TryGetValue(miniMapWorldObject, out miniMapIcon))
        {
            miniMapIcon.gameObject.SetActive(false);
        }
    }

    void CenterMiniMapOnPlayer()
    {
        if(playerMiniMapIcon != null)
        {
            // Negating the player icon's position moves the background the opposite way, which
            // puts the player at the centre; z is then forced to 0.
            mapBG.transform.localPosition = -playerMiniMapIcon.transform.localPosition;
            Vector3 pos = mapBG.transform.localPosition;
            pos.z = 0;
            mapBG.transform.localPosition = pos;
        }
    }

    void UpdateMiniMapIcons()
    {
        foreach (var item in miniMapWorldObjectsLookup)
        {
            MiniMapWorldObject miniMapWorldObject = item.Key;
            MiniMapIcon miniMapIcon = item.Value;

            // Only the y Euler angle, the heading around the vertical axis, is used below.
            Vector3 rotation = miniMapWorldObject.transform.rotation.eulerAngles;

            Vector2 position = WorldPositionToMapPosition(miniMapWorldObject.transform.position); 

            miniMapIcon.RectTransform.anchoredPosition = position;           

            if (miniMapIcon == playerMiniMapIcon)
            {
                // The viewport is rotated by the player's yaw, so the whole map turns as the
                // player turns.
                viewport.localRotation = Quaternion.AngleAxis(rotation.y, Vector3.forward);
            }

            // Each icon's inner transform is turned by the negative of its own object's yaw, and
            // its scale is reset to one on every tick.
            miniMapIcon.IconRectTransform.localRotation = Quaternion.AngleAxis(-rotation.y, Vector3.forward);
            miniMapIcon.IconRectTransform.localScale = Vector3.one;

            //correction for proper sprite layering (z value)
            Vector3 iconLocalPos = miniMapIcon.IconRectTransform.localPosition;
            iconLocalPos.z = 0;
            miniMapIcon.IconRectTransform.localPosition = iconLocalPos;
        }   
    }

    Vector2 WorldPositionToMapPosition(Vector3 worldPos)
    {
        // The world x and z become map x and y; height is dropped.
        Vector2 worldPos2D = new Vector2(worldPos.x, worldPos.z);

        return transformationMatrix.MultiplyPoint3x4
        (
            worldPos2D
        );
    }

    /// <summary>
    /// For a 500x500 map rect and a 1000-unit world, the scale is 0.5 and the offset is -250, so
    /// world (0, 0) maps to (-250, -250) and world (1000, 1000) maps to (250, 250).
    /// </summary>
    void CalculateTransformationMatrix(Vector2 WorldMapSize)
    {
        Vector2 mapSizeXY = mapBG.rect.size;

        // The larger world dimension is used for both axes to keep the scale uniform: an 800x400
        // world is treated as 800x800.
        Vector2 gameWorldSizeXY = new Vector2(Mathf.Max(WorldMapSize.x, WorldMapSize.y), Mathf.Max(WorldMapSize.x, WorldMapSize.y));

        Vector2 scale = new Vector2(
            mapSizeXY.x / gameWorldSizeXY.x,
            mapSizeXY.y / gameWorldSizeXY.y
        );


        // Translating by minus half the map size places the world origin at the map's lower-left
        // corner relative to its centre.
        Vector2 currentWoldPivotMapPosition = -(mapSizeXY / 2);

        transformationMatrix = Matrix4x4.TRS(currentWoldPivotMapPosition, Quaternion.identity, scale);

    }
}
