/// <summary>
/// A quest line's saved progress: the last quest solved in it and the day it was finished.
/// </summary>
[System.Serializable]
public class SaveQuestInfo
{
	public int questUID;
	public int finishedDay;
}
