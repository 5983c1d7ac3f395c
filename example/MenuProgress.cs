// The host's part: the main menu's progression panels: the Grand Prix race details
// (GrandPrixDetailsPanelController), the challenge cards (MenuChallangeCard under
// UI_ChallengesButtonSwitchPanel, stepped by ArrowValueChangerChallenges) and the chosen
// challenge's details (ChallangeDetailFiller) with its greyed car button.
using UnityEngine;
using UnityEngine.UI;
using static GameHost.Kit;
using static GameHost.MenuPanels;

namespace GameHost
{
    /// <summary>
    /// Fills the Grand Prix detail panel, the challenge category panel and the challenge detail
    /// panel, each fetched by field name from panels that MainMenuScene.Build registered. The Grand
    /// Prix panel's controller is already on its object. The challenge switcher, its arrow stepper
    /// and the detail filler are added here and stored back into menu fields. Card builds one
    /// inactive challenge card per entry of SceneManagment.instance.Challange_RaceContionTab.
    /// CarImages gives each card, and the detail panel, one image per car id.
    /// </summary>
    public static class MenuProgress
    {
        public static void Build(MainMenuController menu)
        {
            var gp = Panel(menu, "GranPrix_DetailPanel");
            var t = gp.transform;
            // GrandPrixDetailsPanelController was added to this panel in MainMenuScene.Build, so
            // GetComponent returns it here.
            var details = gp.GetComponent<GrandPrixDetailsPanelController>();
            // Start race is the panel's first selection and shares the
            // ButtonMenuChallange_PlayChallange handler with the challenge detail panel's play
            // button.
            details.StartRaceButton = Btn("ButtonStartGrandPrixRace", t, "Start race", menu.ButtonMenuChallange_PlayChallange, 0).gameObject;
            // Change car reuses the quick race car select handler.
            Btn("ButtonGrandPrixCar", t, "Change car", menu.ButtonMenuQuickRace_CarSelect, 1);
            gp.FirstSelected = details.StartRaceButton;
            Set(details, "RaceName", Label("RaceName", t, ""));
            Set(details, "TrackName", Label("TrackName", t, ""));
            Set(details, "trackIcon", Add<Image>("TrackLayout", t));
            // Each Value call makes a captioned row and stores only its value text; the star rows
            // hold the threshold times and rewards for one, two and three stars.
            Set(details, "lapsNumberText", Value("Laps", t, "Laps"));
            details.SelectedCarName = Value("Car", t, "Car");
            Set(details, "yourBestLapTime_fromGP", Value("YourBestLap", t, "Your best lap"));
            Set(details, "CarBestTime", Value("CarBestLap", t, "Car best lap"));
            Set(details, "YourBestRaceGPTime", Value("YourBestRace", t, "Your best race"));
            Set(details, "WorldBestTime", Value("WorldBestLap", t, "World best lap"));
            Set(details, "ThirdstarsTime", Value("ThreeStarsTime", t, "*** under"));
            Set(details, "Reward_3", Value("ThreeStarsReward", t, "*** reward"));
            Set(details, "TwostarsTime", Value("TwoStarsTime", t, "** under"));
            Set(details, "Reward_2", Value("TwoStarsReward", t, "** reward"));
            Set(details, "OnestarsTime", Value("OneStarTime", t, "* under"));
            Set(details, "Reward_1", Value("OneStarReward", t, "* reward"));
            Set(details, "SecretCarIcon", Sign("RewardCar", t, "+ a new car"));
            Set(details, "SecretTrackIcon", Sign("RewardTrack", t, "+ the next race"));

            var category = Panel(menu, "Challenge_Category_Panel");
            var switcher = category.gameObject.AddComponent<UI_ChallengesButtonSwitchPanel>();
            Set(menu, "challengesButtonSwitch", switcher);
            // Select challenge is the category panel's only button and its first selection, and
            // ArrowValueChangerChallenges is pointed at that same button.
            var pick = Btn("ButtonChallenge", category.transform, "Select challenge", menu.ButtonMenuChallange_SelectChallange, 0);
            category.FirstSelected = pick.gameObject;
            Set(category.gameObject.AddComponent<ArrowValueChangerChallenges>(), "ChallengePanel", pick.gameObject);
            // One card per challenge race condition, in table order, so cards[i] has My_ID i.
            var cards = new MenuChallangeCard[SceneManagment.instance.Challange_RaceContionTab.Length];
            for (int i = 0; i < cards.Length; i++)
            {
                cards[i] = Card(category.transform, i);
            }
            // The switcher receives the whole array, and every card in it starts inactive.
            Set(switcher, "cards", cards);

            var challenge = Panel(menu, "Challenge_TrackDetail_Panel");
            t = challenge.transform;
            var filler = challenge.gameObject.AddComponent<ChallangeDetailFiller>();
            Set(menu, "challangeDetailFiller", filler);
            var play = Btn("ButtonPlayChallenge", t, "Start challenge", menu.ButtonMenuChallange_PlayChallange, 0);
            challenge.FirstSelected = play.gameObject;
            // The challenge sets the car: its button is greyed, and SkipNonInteractable passes the
            // pad's selection over it.
            var car = Btn("ButtonChallengeCar", t, "Change car", null, 1);
            car.interactable = false;
            car.gameObject.AddComponent<SkipNonInteractable>();
            // Explicit links send Down from Start challenge to the car button and Up back again,
            // instead of leaving the route to automatic navigation.
            play.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnDown = car };
            car.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = play };
            Set(filler, "RaceName", Label("ChallengeName", t, ""));
            Set(filler, "TrackName", Label("TrackName", t, ""));
            Set(filler, "trackIcon", Add<Image>("TrackLayout", t));
            Set(filler, "CarName", Value("RequiredCar", t, "Required car"));
            // The detail panel and each card get separate CarImages sets.
            Set(filler, "CarsImages", CarImages(t));
            Set(filler, "YourBestTime", Value("YourBestLap", t, "Your best lap"));
            Set(filler, "CarBestTime", Value("CarBestLap", t, "Car best lap"));
            Set(filler, "ThirdstarsTime", Value("ThreeStarsTime", t, "*** under"));
            Set(filler, "TwostarsTime", Value("TwoStarsTime", t, "** under"));
            Set(filler, "OnestarsTime", Value("OneStarTime", t, "* under"));
            Set(filler, "Reward_1", Value("OneStarReward", t, "* reward"));
            Set(filler, "Reward_2", Value("TwoStarsReward", t, "** reward"));
            Set(filler, "Reward_3", Value("ThreeStarsReward", t, "*** reward"));
            Set(filler, "DailyBonus", Label("DailyBonus", t, ""));
        }

        // One challenge card (shown one at a time by the switcher).
        static MenuChallangeCard Card(Transform parent, int id)
        {
            // Created inactive with a one-based name: id 0 becomes ChallengeCard_1 with My_ID 0.
            var card = Add<MenuChallangeCard>("ChallengeCard_" + (id + 1), parent, false);
            var t = card.transform;
            card.My_ID = id;
            Set(card, "MyChallengeNR", Label("Number", t, ""));
            Set(card, "DailyTitle", Sign("DailyTitle", t, "DAILY CHALLENGE"));
            Set(card, "RewardBonus", Label("DailyBonus", t, ""));
            Set(card, "ChallangeName", Label("ChallengeName", t, ""));
            Set(card, "TrackName", Label("TrackName", t, ""));
            Set(card, "trackIcon", Add<Image>("TrackLayout", t));
            Set(card, "CarName", Value("RequiredCar", t, "Car"));
            Set(card, "CarsImages", CarImages(t));
            Set(card, "RewardAmount", Value("Reward", t, "Reward up to"));
            Set(card, "YourRecordTime", Value("YourRecord", t, "Your best lap"));
            Set(card, "Stars", new[] { Sign("Star1", t, "*"), Sign("Star2", t, "*"), Sign("Star3", t, "*") });
            Set(card, "LockedPanel", Sign("Locked", t, "LOCKED"));
            Set(card, "lockedWarningAnim", Add<Animator>("LockedWarning", t));
            return card;
        }

        static Image[] CarImages(Transform parent)
        {
            // One Image per LevelParameters.MaxCarsNumber, grouped under a CarImages child and
            // named by car id, so images[i] is Car followed by i.
            var images = new Image[LevelParameters.MaxCarsNumber];
            var folder = Obj("CarImages", parent).transform;
            for (int i = 0; i < images.Length; i++)
            {
                images[i] = Add<Image>("Car" + i, folder);
            }
            return images;
        }
    }
}
