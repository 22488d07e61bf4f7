/*
 * Defines DataSource, choosing between cached-or-network reads and network-only reads.
 */
namespace GooglePlayGames.BasicApi
{
  public enum DataSource
  {
    ReadCacheOrNetwork = 0,
    ReadNetworkOnly = 1,
  }
}
