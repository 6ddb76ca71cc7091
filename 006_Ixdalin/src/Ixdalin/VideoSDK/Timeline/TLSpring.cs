using System;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// Critically damped spring that moves an unsigned value toward a target; kd = 2*sqrt(ks) keeps
    /// it from overshooting, e.g. ks 0.01 gives kd 0.2.
    /// </summary>
    class TLSpring
    {
        #region members

        /// <summary>
        /// The spring constant
        /// </summary>
        float ks = 0;

        /// <summary>
        /// The damper - this is the value above which kd the
        /// current value will never reach the target value even theoretically
        /// </summary>
        float kd = 0;

        // physics simulation vars

        // the current velocity of the current value
        float velocity = 0;

        #endregion

        /// <summary>
        /// The spring constant - by default 0.01f
        /// </summary>
        public float SpringConstant
        {
            get
            {
                return ks;
            }

            set
            {
                ks = value;
                kd = 2.0f * (float)Math.Sqrt(ks);
            }
        }

        /// <summary>
        /// The target value
        /// </summary>
        ulong target = 0;

        /// <summary>
        /// The current value
        /// </summary>
        ulong current = 0;

        /// <summary>
        /// Current value of the spring
        /// </summary>
        public ulong CurrentValue
        {
            get { return current; }
            // Snaps target to the same value and clears sign, so the next Advance takes the snap
            // branch and stops.
            set { current = target = value; sign = 0; }
        }

        /// <summary>
        /// Returns the absolute difference of target and current
        /// </summary>
        public ulong AbsoluteDifference
        {
            get
            {
                // Subtracts in the direction that cannot wrap below zero for the unsigned values.
                return (target <= current) ? current - target : target - current;
            }
        }

        /// <summary>
        /// The target value to drive to
        /// </summary>
        public ulong TargetValue
        {
            get { return target; }
            // sign is -1 when the target is at or above current, making diff*sign positive while
            // current is still short of the target.
            set { target = value; sign = target >= current ? -1 : 1; }
        }

        // helper value telling if the difference between the target and the current should
        // to be counted with the sign. This helps to round floating tails
        int sign = 0;

        /// <summary>
        /// Constructor - inits the start value to the spring
        /// </summary>
        /// <param name="start"></param>
        public TLSpring(ulong start)
        {
            target = current = start;
            // Goes through the property so kd is derived from ks.
            SpringConstant = 0.01f;
        }

        public void Advance()
        {
            // A step of 4 ms.
            Advance(4);
        }

        /// <summary>
        /// Advances the spring by the number of milliseconds given
        /// </summary>
        public void Advance(float dt)
        {
            
            // this has to be kept in a nonnegative domain, otherwise the integer
            // overflows and screws the whole thing
            long nonNegativeDiff = (long)(current - target);

            // Finishes when the remaining distance, counted in the direction of travel, is no more
            // than dt, e.g. 3 left with dt 4, or when current has passed the target; sign 0 always
            // snaps.
            if (nonNegativeDiff * sign <= dt)
            {
                current = target;
                velocity = 0;
                return;
            }

            // Spring force toward the target minus damping proportional to velocity.
            float a = -ks * nonNegativeDiff - kd * velocity;

            velocity = velocity + (a * dt);
            // Fractional movement below one unit is truncated, so steps from a very small velocity
            // make no progress until the velocity grows.
            long v = (long)(velocity * dt);
            if (v > 0)
                current += (ulong)v;
            else
                current -= (ulong)(-v);          
        }   
    }
}
