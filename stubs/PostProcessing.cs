// Stand-in of the Unity post-processing package (UnityEngine.PostProcessing): the camera's profile and the
// settings of its chromatic aberration and colour grading models. Nothing is drawn: they hold the values.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : Component
    {
        public PostProcessingProfile profile = new PostProcessingProfile();
    }

    public class PostProcessingProfile
    {
        public ChromaticAberrationModel chromaticAberration = new ChromaticAberrationModel();
        public ColorGradingModel colorGrading = new ColorGradingModel();
    }

    public class ChromaticAberrationModel
    {
        public struct Settings
        {
            public float intensity;
        }

        public Settings settings { get; set; }
    }

    public class ColorGradingModel
    {
        public struct TonemappingSettings
        {
            public float neutralBlackIn;
        }

        public struct Settings
        {
            public TonemappingSettings tonemapping;
        }

        public Settings settings { get; set; }
    }
}
