// Stand-in for the Unity Test Tools' result-state type (ITestResult.ResultState); the game names
// none of its states.
namespace UnityTest {
	public enum TestResultState : byte { }
}
