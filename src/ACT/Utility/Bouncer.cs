/*
 * Moves a game object up and down in a triangle wave on each Update call, with bounceLength as the
 * peak height and bounceSpeed as half-cycles per second. It does nothing while the target is
 * missing or inactive.
 */
using UnityEngine;

namespace ACT.Utility
{
    public class Bouncer
    {
        private readonly GameObject target;
        private readonly float bounceLength;
        private readonly float bounceSpeed;
        private float lastOffset;

        public Bouncer(GameObject target, float bounceLength, float bounceSpeed)
        {
            this.target = target;
            this.bounceLength = bounceLength;
            this.bounceSpeed = bounceSpeed;
        }

        public void Update()
        {
            if (target == null || !target.activeInHierarchy)
            {
                return;
            }

            // Only the change of offset is applied, so a move or re-parenting in between is kept.
            float phase = Time.time * bounceSpeed % 2f;
            // Phase 0 to 1 rises and 1 to 2 falls. With speed 1 and length 0.5, at time 1.5 the
            // phase is 1.5 and the offset is 0.25.
            float offset = (phase > 1f ? 2f - phase : phase) * bounceLength;
            target.transform.localPosition += new Vector3(0, offset - lastOffset, 0);
            lastOffset = offset;
        }
    }
}
