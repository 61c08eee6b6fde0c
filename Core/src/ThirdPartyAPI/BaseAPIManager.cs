/*
 * Shared base for third-party API managers, supplying a class-wide log writer and avatar caching.
 * CacheAvatar first deletes any existing file at the local path, then downloads the image there,
 * and returns the path only if the file exists afterwards. A failed delete is logged and the
 * download is still tried, while a download exception or a missing file yields null.
 */
using System;
using System.IO;
using System.Reflection;
using Core.WebClientWrapper;
using log4net;

namespace Core.ThirdPartyAPI {
	public abstract class BaseAPIManager {
		protected static readonly ILog LogWriter =
			LogManager.GetLogger(MethodBase.GetCurrentMethod()
			                               .DeclaringType);
		
		protected string CacheAvatar(IWebClient webClient, string avatarUrl, string avatarLocalPath) {
			LogWriter.Debug("Trying to get avatar from URL[" + avatarUrl + "] To[" + avatarLocalPath + "]");

			if (File.Exists(avatarLocalPath)) {
				LogWriter.Debug("An avatar exists deleting..");
				try {
					File.Delete(avatarLocalPath);
					LogWriter.Debug("Deleted");
				} catch (Exception e) {
					LogWriter.Warn(APICommon.ErrorHandling.ExtractExceptionInfo(e, "Failed deleting existing Facebook avatar file [" + avatarLocalPath + "]"));
				}
			}

			try {
				webClient.DownloadFile(avatarUrl, avatarLocalPath);
				if (File.Exists(avatarLocalPath)) {
					LogWriter.Debug("Avatar downloaded");
					return avatarLocalPath;
				} else {
					LogWriter.Debug("Avatar NOT downloaded");
				}
			} catch (Exception e) {
				LogWriter.Warn(APICommon.ErrorHandling.ExtractExceptionInfo(e, "Failed downloading Facebook avatar file from [" + avatarUrl + "] to [" + avatarLocalPath + "]"));
			}
			return null;
		}
	}
}
