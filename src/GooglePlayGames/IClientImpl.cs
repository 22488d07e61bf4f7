/*
 * Internal contract for platform-specific pieces. It builds a platform configuration and a token
 * client, fetches player stats through a callback using native pointers, and places popups by
 * gravity.
 */
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.Native.PInvoke;

namespace GooglePlayGames
{
  internal interface IClientImpl
  {
    PlatformConfiguration CreatePlatformConfiguration(PlayGamesClientConfiguration clientConfig);

    TokenClient CreateTokenClient(bool reset);

    void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);

    void SetGravityForPopups(IntPtr apiClient, Gravity gravity);
  }
}
