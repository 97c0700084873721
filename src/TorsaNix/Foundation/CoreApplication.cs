namespace TorsaNix.Foundation
{
    /// <summary>
    /// The platform core's application object, bound to this project's AWSConfiguration and
    /// CoreApplicationDelegate (its base is the TorsaNix stand-in in stubs/TorsaNix).
    /// </summary>
    public class CoreApplication : CoreApplicationBase<CoreApplication, TorsaNix.Network.AWS.AWSConfiguration, CoreApplicationDelegate>
    {
        protected override void DisposeAWSConfiguration(TorsaNix.Network.AWS.AWSConfiguration configuration)
        {
            configuration.Dispose();
        }
    }
}
