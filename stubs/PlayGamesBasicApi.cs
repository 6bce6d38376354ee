// Stand-in for Google Play Games' GooglePlayGames.BasicApi: PlayGamesClientConfiguration and its Builder.
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            /// <summary>
            /// Always a default configuration: this Builder has no settings, unlike the library's,
            /// whose Build carries them over.
            /// </summary>
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}
