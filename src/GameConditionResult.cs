/// <summary>
/// The answer of a "GameCondition_" method: it starts false and the method sets it true when the
/// condition holds.
/// </summary>
[System.Serializable]
public class GameConditionResult
{
	public bool result;
}
