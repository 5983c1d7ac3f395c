namespace Assets.Scripts.AI
{
    /// <summary>
    /// Tuning values that let computer drivers catch up to or fall back toward the player. The
    /// banding distances are measured in seconds, not metres.
    /// </summary>
    public struct BotRubberbandingSettings
    {
        public float bandingDistanceForward;    // bots further than this many seconds from the player
                                                // will accelerate to catch up.

        public float bandingDistanceBack;       // bots further than this many seconds from the player
                                            // get reduced handicap to reduce the gap.

        public float maxSpeedup;            // Multiplier - the max speedup they can get

        /// <summary>
        /// The constructor takes this from its handicap argument.
        /// </summary>
        public float maxHandicap;           // Multiplier - the max handicap they can get

        public float CautiousSpeedFactor;     // the speed that bots drive at while being cautious

        public float AccelWanderAmount;       // what proportion of their acceleration is going to 
                                              // be used to maintain their wander velocity.
                                              // this is what produces their left right wander

        public float LateralWanderSpeed;              // the speed at which bots can move left to right 
                                              // while negotiating a corner.	

        public float NormalDriving_LateralWanderDistance;  // how far left right are bots allowed to go during
                                                           // normal driving to natural spots.

        public BotRubberbandingSettings(float forwardBanding,
                                    float backBanding,
                                    float handicap,
                                    float cautiousSpeedFactor,
                                    float accelWander,
                                    float LateralWanderSpeed,
                                    float normalDriving_LateralWanderDistance)
        {
            // This is always 1.2 whatever the arguments are, so a bot can go at most 20% faster.
            // No constructor argument sets it.
            maxSpeedup = 1.2f;
            bandingDistanceForward = forwardBanding;
            bandingDistanceBack = backBanding;
            maxHandicap = handicap;
            this.CautiousSpeedFactor = cautiousSpeedFactor;
            this.AccelWanderAmount = accelWander;
            this.LateralWanderSpeed = LateralWanderSpeed;
            this.NormalDriving_LateralWanderDistance = normalDriving_LateralWanderDistance;
        }
    }
}
