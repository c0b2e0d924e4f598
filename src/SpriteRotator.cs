/*
 * Spins its object about the z axis, by RotPerFrame degrees each fixed step when perFixedFrame is
 * set, otherwise by degreesPerSecond scaled by BraveTime.DeltaTime each frame; Start can reverse
 * both rates once.
 */
using System;
using UnityEngine;

namespace BreachExpansion
{
    class SpriteRotator: MonoBehaviour
    {
        private void Start()
        {
            // Random.value at or below 0.5 reverses both rates, about half the time.
            if (this.randomiseInitialDirection && UnityEngine.Random.value <= 0.5f)
            {
                this.RotPerFrame *= -1f;
                this.degreesPerSecond *= -1f;
            }
        }

        private void FixedUpdate()
        {
            if (this.perFixedFrame)
            {
                base.transform.Rotate(0f, 0f, this.RotPerFrame);
            }
        }

        private void Update()
        {
            if (!this.perFixedFrame)
            {
                float z = base.transform.rotation.eulerAngles.z;
                base.transform.rotation = Quaternion.Euler(0f, 0f, z + this.degreesPerSecond * BraveTime.DeltaTime);
            }
        }

        public bool perFixedFrame;

        public float RotPerFrame = 1f;

        public float degreesPerSecond = 180f;

        public bool randomiseInitialDirection = false;
    }
}
