/*
 * Base result contract: every result exposes its status through getStatus.
 */
namespace Com.Google.Android.Gms.Common.Api
{
  public interface Result
  {
    Status getStatus();
  }
}
