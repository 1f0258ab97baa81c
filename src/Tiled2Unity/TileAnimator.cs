using UnityEngine;

namespace Tiled2Unity
{
    /// <summary>
    /// Can be attached to a component to make it appear for only a certain time.
    /// </summary>
    public class TileAnimator : MonoBehaviour
    {
        public float StartTime = -1.0f;
        public float Duration = -1.0f;
        public float TotalAnimationTime = -1.0f;

        private float timer;
        private MeshRenderer meshRenderer;

        void Awake()
        {
            // A MeshRenderer is needed on this object; Update uses it on every frame.
            this.meshRenderer = this.GetComponent<MeshRenderer>();
        }

        void Start()
        {
            this.timer = 0.0f;
        }

        void Update()
        {
            this.timer += Time.deltaTime;

            // Wraps the timer into one cycle of TotalAnimationTime.
            while (this.timer > this.TotalAnimationTime)
            {
                this.timer -= this.TotalAnimationTime;
            }

            // Visible only in [StartTime, StartTime+Duration); e.g. total 1, start 0.25, duration
            // 0.5 shows from 0.25 to 0.75.
            this.meshRenderer.enabled = (this.timer >= StartTime) && (this.timer < (StartTime + Duration));
        }
    }
}
