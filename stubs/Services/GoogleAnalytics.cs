// Stand-in for the Google Analytics v4 plug-in (GoogleAnalyticsV4 behaviour and its hit builders): hits are logged.
using UnityEngine;

public class EventHitBuilder {
	private string category, action, label;
	private long value;

	public EventHitBuilder SetEventCategory(string category) {
		this.category = category;
		return this;
	}

	public EventHitBuilder SetEventAction(string action) {
		this.action = action;
		return this;
	}

	public EventHitBuilder SetEventLabel(string label) {
		this.label = label;
		return this;
	}

	public EventHitBuilder SetEventValue(long value) {
		this.value = value;
		return this;
	}

	public override string ToString() {
		return category + "/" + action + "/" + label + "/" + value;
	}
}

public class ExceptionHitBuilder {
	private string description;

	public ExceptionHitBuilder SetExceptionDescription(string description) {
		this.description = description;
		return this;
	}

	public override string ToString() {
		return description;
	}
}

public class GoogleAnalyticsV4 : MonoBehaviour {
	/// <summary>
	/// Hits are only logged here, never sent to Google Analytics as the plug-in sends them.
	/// </summary>
	public void LogEvent(EventHitBuilder builder) {
		Debug.Log("Google Analytics event: " + builder);
	}

	public void LogException(ExceptionHitBuilder builder) {
		Debug.Log("Google Analytics exception: " + builder);
	}
}
