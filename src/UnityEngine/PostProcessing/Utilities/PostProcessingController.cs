namespace UnityEngine.PostProcessing.Utilities
{
    /// <summary>
    /// Holds the camera's post-processing settings; FocusPuller drives the depth-of-field focus.
    /// </summary>
    public class PostProcessingController : MonoBehaviour
    {
        [System.Serializable]
        public struct DepthOfFieldSettings
        {
            public float focusDistance;
        }

        public DepthOfFieldSettings depthOfField = new DepthOfFieldSettings { focusDistance = 10f };
    }
}
