/// <summary>
/// Values handed through SendMessage and filled in by the receiver: iret1 is the first int it
/// returns (the shore generator's face count).
/// </summary>
[System.Serializable]
public class SendMessageParams
{
	public int iret1;
}
