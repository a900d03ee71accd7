using System.Text;

/// <summary>
/// Helpers of the cloud save.
/// </summary>
public static class CloudSave_Utils
{
	private const string letters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

	public static string GenRandomString(int length)
	{
		StringBuilder s = new StringBuilder(length);
		for (int i = 0; i < length; i++)
			s.Append(letters[UnityEngine.Random.Range(0, letters.Length)]);
		return s.ToString();
	}
}
