/*
 * Shows, on a UI Image, the sprite for the controller element bound to a named action. Awake
 * resolves the player id once, and each enable calls ShowGlyphs, which finds the player's
 * controller and the first element mapped to the action. The element's name is then matched
 * against the Names list and then against sprite names.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

namespace Rewired.Demos
{
    public class ShowControllerGlyphs : MonoBehaviour
    {
        public bool IsPlayerDependent;
        int playerID;
        public string AEMName;
        /// <summary>
        /// Images pairs with Names by index: Names[i] selects Images[i], so Images needs at least
        /// as many entries as Names.
        /// </summary>
        [SerializeField]
        Sprite[] Images;
        [SerializeField]
        Image TargetImage;
        [SerializeField]
        string[] Names;

        public string nameAction = "NextRadiostation";

        public void GetPlayer()
        {
            if (!IsPlayerDependent)
            {
                playerID = 0;
                return;
            }
            // If no CarHudController is found in the parents, playerID keeps its previous value,
            // which starts at 0.
            CarHudController CarHUD = GetComponentInParent<CarHudController>();
            if (CarHUD != null)
            {
                playerID = CarHUD.MyPlayerID;
                
            }
        }

        void Awake()
        {
            GetPlayer();
        }

        private void OnEnable()
        {
            ShowGlyphs();
        }

        public void ShowGlyphs()
        {
            Player player = ReInput.players.GetPlayer(playerID);
            Controller controller = player.controllers.GetLastActiveController();
            // With no recent input, the player's first joystick is used, or the keyboard if there
            // is no joystick.
            if (controller == null)
            {
                if(player.controllers.joystickCount >0)
                {
                    controller = player.controllers.Joysticks[0];
                }
                else
                {
                    controller = player.controllers.Keyboard;
                }
            }

            InputAction inputAction;
            inputAction = ReInput.mapping.GetAction(nameAction);
            if (inputAction != null)
            {
                ActionElementMap aem = player.controllers.maps.GetFirstElementMapWithAction(controller, inputAction.id, true);
                if (aem == null)
                {
                    return; // no element map with given id
                }
                AEMName = aem.elementIdentifierName;
                // The first match in Names wins, so list more specific names before shorter ones
                // they contain.
                for (int i = 0; i < Names.Length; i++)
                {
                    { 
                        if(AEMName.Contains(Names[i]))
                        {
                            TargetImage.sprite = Images[i];
                            return;
                        }
                    }
                }
                // The fallback uses a sprite whose asset name contains the element name; if
                // nothing matches, the Image keeps its current sprite.
                for (int i = 0; i < Images.Length; i++)
                {
                    if(Images[i].name.Contains(AEMName))
                    {
                        TargetImage.sprite = Images[i];
                        return;
                    }
                }
            }
        }

    }
}
