// Stand-in for the Unity Test Tools' result states (ITestResult.ResultState).
namespace UnityTest {
	public enum TestResultState : byte { Inconclusive, NotRunnable, Skipped, Ignored, Success, Failure, Error, Cancelled }
}
