// Stand-in for Unity Gaming Services core (Unity.Services.Core; the online services cannot be had here): initialization completes locally.
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState { Uninitialized, Initialized }

    public static class UnityServices
    {
        public static ServicesInitializationState State { get; private set; }

        /// <summary>There are no services to reach here, so initialization finishes at once.</summary>
        public static Task InitializeAsync()
        {
            State = ServicesInitializationState.Initialized;
            return Task.CompletedTask;
        }
    }
}
