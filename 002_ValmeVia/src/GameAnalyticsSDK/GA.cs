using UnityEngine;

#if UNITY_IOS
#endif

namespace GameAnalyticsSDK{
	public enum GAGender{
		Undefined,
		male,
		female
	}

	public enum GAProgressionStatus{
		Undefined,
		Start,
		Complete,
		Fail
	}

	public enum GAResourceFlowType{
		Undefined,
		Source,
		Sink
	}

	public enum GAErrorSeverity{
		Undefined,
		Debug,
		Info,
		Warning,
		Error,
		Critical
	}
}
