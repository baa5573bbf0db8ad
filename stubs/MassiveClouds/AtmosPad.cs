// Stand-in for Massive Clouds' AtmosPad (Mewlist.MassiveClouds): draws no sky, keeps the hour and variation it is given.
using UnityEngine;

namespace Mewlist.MassiveClouds
{
    public class AtmosPad : MonoBehaviour
    {
        public float Hour { get; private set; }
        public float Variation { get; private set; }

        public void SetHour(float hour) => Hour = hour;
        public void SetVariation(float variation) => Variation = variation;
    }
}
