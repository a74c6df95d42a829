using UnityEngine;

namespace SelbeRio.Visual
{
    /// <summary>
    /// Scales its object on x from 0 to 1 as precentage goes from 0 to 100.
    /// </summary>
    public class ScalingBar : MonoBehaviour
    {
        private float _precentage;

        public float precentage
        {
            get { return _precentage; }
            set
            {
                _precentage = value;
                Vector3 scale = transform.localScale;
                scale.x = value / 100f;
                transform.localScale = scale;
            }
        }
    }
}
