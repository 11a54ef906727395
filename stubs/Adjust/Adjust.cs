// Stands in for the Adjust attribution SDK: the start and each tracked event are logged; nothing
// is sent and no callback is ever called.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
	public enum AdjustEnvironment { Production }

	public enum AdjustLogLevel { Info }

	public class AdjustEventSuccess { }
	public class AdjustEventFailure { }
	public class AdjustSessionSuccess { }
	public class AdjustSessionFailure { }
	public class AdjustAttribution { }

	public class AdjustConfig
	{
		internal readonly string appToken;
		internal readonly AdjustEnvironment environment;

		public AdjustConfig(string appToken, AdjustEnvironment environment)
		{
			this.appToken = appToken;
			this.environment = environment;
		}

		/// <summary>
		/// This stub drops the log level, log delegate, background-sending and deferred-deeplink
		/// settings, while the Adjust SDK keeps them in the config and applies them when start is
		/// called.
		/// </summary>
		public void setLogLevel(AdjustLogLevel logLevel) { }
		public void setLogDelegate(Action<string> logDelegate) { }
		public void setSendInBackground(bool sendInBackground) { }
		public void setLaunchDeferredDeeplink(bool launchDeferredDeeplink) { }
		public void setEventSuccessDelegate(Action<AdjustEventSuccess> callback, string sceneName) { }
		public void setEventFailureDelegate(Action<AdjustEventFailure> callback, string sceneName) { }
		public void setSessionSuccessDelegate(Action<AdjustSessionSuccess> callback, string sceneName) { }
		public void setSessionFailureDelegate(Action<AdjustSessionFailure> callback, string sceneName) { }
		public void setDeferredDeeplinkDelegate(Action<string> callback, string sceneName) { }
		public void setAttributionChangedDelegate(Action<AdjustAttribution> callback, string sceneName) { }
	}

	public class AdjustEvent
	{
		internal readonly string eventToken;
		internal string revenue = string.Empty;
		internal readonly List<string> callbackParameters = new List<string>();

		public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

		public void setRevenue(double amount, string currency) { revenue = " revenue " + amount + " " + currency; }

		public void addCallbackParameter(string key, string value) { callbackParameters.Add(key + "=" + value); }
	}

	public static class Adjust
	{
		public static void start(AdjustConfig config)
		{
			Debug.Log("[Adjust] start " + config.appToken + " " + config.environment);
		}

		public static void trackEvent(AdjustEvent adjustEvent)
		{
			Debug.Log("[Adjust] trackEvent " + adjustEvent.eventToken + adjustEvent.revenue + " " + string.Join("&", adjustEvent.callbackParameters));
		}
	}
}
