/// <summary>
/// A bool handed by reference through SendMessage, so that the receiver can answer (a button's
/// "IsDown").
/// </summary>
[System.Serializable]
public class BoolRef
{
	public bool val;
}
