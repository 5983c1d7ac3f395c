/*
 * Draws a horizontal race-progress bar in the UI, where each car gets an icon that starts at the
 * start marker and slides toward the finish marker as its lap progress grows. SetCarIcon appends
 * to carIcons and carIconsTrans together, and later calls address an icon by its index in those
 * lists. A shared isVisible flag makes the update methods do nothing while ShowPositionLine has
 * hidden the bar.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace ElectroRide.InGame
{
    public class PlayersPositionsLineControler : MonoBehaviour
    {
        
        [SerializeField]
        private UnityStandardAssets.Utility.WaypointCircuit circuit = null;
        [SerializeField]
        private List<Image> carIcons = null;
        [SerializeField]
        private List<Transform> carIconsTrans = null;
        [SerializeField]
        private GameObject botIconPrefab = null;
        [SerializeField]
        private GameObject player1IconPrefab = null;
        [SerializeField]
        private GameObject player2IconPrefab = null;
        [SerializeField]
        private RectTransform startIcon = null;
        [SerializeField]
        private RectTransform finishIcon = null;
        [SerializeField]
        private Image background = null;
        [SerializeField]
        private Image staticLine = null;
        [SerializeField]
        private float carIconOffset = 0.5f;
        [Header("Icon Color")]
        [SerializeField]
        private Color carBefore_col;
        [SerializeField]
        private Color carEliminate_col;
        [SerializeField]
        private Color carAfter_col;
        [SerializeField]
        private Color Player1_col;
        [SerializeField]
        private Color Player2_col;

        public float ProgressP1Distance;
        public float ProgressP2Distance;

        private float startPos;
        private float finishPos;
        /// <summary>
        /// Signed span from start to finish. A finish marker left of the start gives a negative
        /// value, and icons then move leftward.
        /// </summary>
        private float lineLength;    
        /// <summary>
        /// Scratch position reused by SetCarIcon and UpdatePositionsLine. Each call overwrites all
        /// three parts before using it, so nothing carries over between calls.
        /// </summary>
        private Vector3 tempPos;
        private int ID;
        private bool isVisible;

        void Awake()
        {
            startPos = startIcon.localPosition.x;
            finishPos = finishIcon.localPosition.x;
            lineLength = finishPos - startPos;
            // Lists set in the inspector are thrown away here, so the lists hold only icons made
            // by SetCarIcon and indices start at 0.
            carIcons = new List<Image>();
            carIconsTrans = new List<Transform>();
            isVisible = true;
        }
        void Start()
        {
            UpdateStartFinishIcon(0);
        }

        /// <summary>
        /// State 0 shows only the start marker, 1 hides both markers, and 2 shows only the finish
        /// marker. Any other value, or any call while the bar is hidden, leaves the markers as they
        /// are.
        /// </summary>
        public void UpdateStartFinishIcon(int state)
        {
            if (isVisible)
            {
                if (state == 0)
                {
                    startIcon.gameObject.SetActive(true);
                    finishIcon.gameObject.SetActive(false);
                }
                if (state == 1)
                {
                    startIcon.gameObject.SetActive(false);
                    finishIcon.gameObject.SetActive(false);
                }
                if (state == 2)
                {
                    startIcon.gameObject.SetActive(false);
                    finishIcon.gameObject.SetActive(true);
                }
            }
        }

        public int SetCarIcon(int carOwner)
        {       
            tempPos = startIcon.transform.localPosition;
            tempPos.y = startIcon.transform.localPosition.y + carIconOffset;

            if (botIconPrefab == null) {
                Debug.LogWarning("Car icon prefab can not be null");
            }

            GameObject icon;
            if (carOwner == 1) {
                icon = Instantiate(player1IconPrefab);
            } else if (carOwner == 2) {
                icon = Instantiate(player2IconPrefab);
            } else {
                icon = Instantiate(botIconPrefab);
            }
            
            // Parenting under the start marker's parent puts the icon in the same local space that
            // startPos and finishPos were read in.
            icon.transform.SetParent(startIcon.parent.transform);            
            icon.transform.localPosition = tempPos;
            icon.transform.localScale = new Vector3(1, 1, 1);
            icon.transform.rotation = new Quaternion(0, 0, 0, 0);
            carIcons.Add(icon.GetComponent<Image>());
            carIconsTrans.Add(icon.transform);           

            // Owner 1 gets code 2, owner 2 gets code 3 and owner -1 gets code 1; any other owner
            // gets the bot prefab and keeps its colour. ID++ passes the new icon's index and then
            // advances the counter.
            if (carOwner == 1) {
                UpdateCarIconColor(ID++, 2, true);
            }
            else if (carOwner == 2) {
                UpdateCarIconColor(ID++, 3, true);
            }
            else if (carOwner == -1) {
                UpdateCarIconColor(ID++, 1, true);
            }

            // Returns the counter after the increment, so the first icon (index 0), for owner 1,
            // yields 1. For an owner that was not coloured, the counter is unchanged and the
            // previous value is returned.
            return ID;
        }

        public void EliminateCarIcon(int ID)
        {
            carIcons[ID].gameObject.SetActive(false);        
        }

        public void UpdatePositionsLine(int index, float lapProgress)
        {
            if (isVisible && carIcons[index])
            {   
                // Progress is not clamped above 1. With startPos -200 and finishPos 200,
                // lineLength is 400, so 0.25 puts the icon at x -100 and 1.5 puts it at x 400,
                // which is 200 past the finish. Zero or negative progress pins the icon to the
                // start.
                if (lapProgress > 0)
                {
                    tempPos.x = startPos + (lineLength * lapProgress);   
                }
                else
                {
                    tempPos.x = startPos;
                
                }
                
                // Only x changes; the icon keeps its own y and z, including the lift it got from
                // carIconOffset.
                tempPos.y = carIconsTrans[index].localPosition.y;
                tempPos.z = carIconsTrans[index].localPosition.z;

                carIconsTrans[index].localPosition = tempPos;
            }            
        }

        /// <summary>
        /// With isOnOurLap true, the Image is enabled and codes 0 to 3 pick carBefore_col,
        /// carAfter_col, Player1_col or Player2_col; an unknown code leaves the old colour. With it
        /// false, carEliminate_col is applied and enabled is left as it is.
        /// </summary>
        public void UpdateCarIconColor(int index, int colorCode, bool isOnOurLap)
        {
            if (isVisible)
            {
                if (isOnOurLap)
                {
                    carIcons[index].enabled = true;
                    if (colorCode == 0)
                    {
                        carIcons[index].color = carBefore_col;
                        return;
                    }
                    else if (colorCode == 1)
                    {
                        carIcons[index].color = carAfter_col;
                        return;
                    }
                    else if (colorCode == 2)
                    {
                        carIcons[index].color = Player1_col;
                        return;
                    }  
                    else if (colorCode == 3)
                    {
                        carIcons[index].color = Player2_col;
                        return;
                    }    
                }
                else
                {
                    carIcons[index].color = carEliminate_col;
                }
            }
        }

        /// <summary>
        /// Toggles the bar and every icon together, so icons hidden by EliminateCarIcon reappear
        /// when shown. Showing turns on both markers whatever the last UpdateStartFinishIcon state
        /// was, and marker or colour updates asked for while hidden were dropped.
        /// </summary>
        public void ShowPositionLine(bool value)
        {
            isVisible = value;
            background.enabled = value;
            staticLine.enabled = value;
            startIcon.gameObject.SetActive(value);
            finishIcon.gameObject.SetActive(value);

            for (int i = 0; i < carIcons.Count; i++)
            {
                carIcons[i].gameObject.SetActive(value);
            }

            // Also toggles the ancestor four levels up, so the hierarchy must be at least that
            // deep.
            transform.parent.parent.parent.parent.gameObject.SetActive(value);   
        }      
    }
}
