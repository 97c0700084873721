// Part of the stand-in for the TorsaNix client core (stubs/TorsaNix): the application object bound to the game's own types, so it stands in src.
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

        protected override void InitAWSConfiguration(TorsaNix.Network.AWS.AWSConfiguration configuration, int userId)
        {
            configuration.Init(userId);
        }

        /// <summary>The game's sign-in screen, signing in through the OAuthGate.</summary>
        public override void LaunchSignIn(System.Action onSuccess, System.Action onFailure)
        {
            TorsaNix.UserInterface.SSO.NGUI_SSOManager.InstantiateSSO(OAuthGate.Authenticate, () => onSuccess?.Invoke(), () => onFailure?.Invoke(), null);
        }
    }
}
