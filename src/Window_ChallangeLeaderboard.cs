/// <summary>
/// Shows the challenge-of-the-day leaderboard in three parallel arrays of TextMesh labels, one row
/// per index. Enabling blanks every row and requests the board; the success callback fills rows up
/// to the label count, highlights the logged-in account and blanks the rest, while disabling
/// cancels a pending request. playerNamesValues and pointsValues need at least as many entries as
/// positionsValues.
/// </summary>
[System.Serializable]
public class Window_ChallangeLeaderboard : UnityEngine.MonoBehaviour
{
	public UnityEngine.TextMesh[] positionsValues;
	public UnityEngine.TextMesh[] playerNamesValues;
	public UnityEngine.TextMesh[] pointsValues;
	
	public UnityEngine.Color ourScoreFontColor = new UnityEngine.Color(1,0,0,1);
	public UnityEngine.FontStyle ourScoreFontStyle = UnityEngine.FontStyle.Bold;
	
	protected MultiplayerWWW request;
	
	protected UnityEngine.Color normalFontColor;
	protected UnityEngine.FontStyle normalFontStyle;
	
	/// <summary>
	/// Set once, so the normal style is captured before any row gets highlighted.
	/// </summary>
	protected bool normalFontInitialized;
	
	public virtual void OnEnable()
	{
		if (!this.normalFontInitialized)
		{
			this.normalFontInitialized = true;
			
			// Element 0 is read, so positionsValues must be non-empty.
			this.normalFontColor = this.positionsValues[0].color;
			this.normalFontStyle = this.positionsValues[0].fontStyle;
		}
		
		for(int i = 0; i < this.positionsValues.Length; i++)
		{
			this.positionsValues[i].text = string.Empty;
			this.playerNamesValues[i].text = string.Empty;
			this.pointsValues[i].text = string.Empty;
		}
		
		this.RequestLeaderboard();
	}
	
	public virtual void OnDisable()
	{
		// Both callbacks null the request, so a non-null one is still pending.
		if (this.request)
		{
			this.request.CancelRequest();
			this.request = null;
		}
	}
	
	public virtual void RequestLeaderboard()
	{
		this.request = MultiplayerWWW.GetChallangeOfTheDayLeaderboard(true, this.CallbackGetScoreLeaderboard, this.CallbackGetScoreLeaderboardError);
	}
	
	public virtual void CallbackGetScoreLeaderboard(LeaderboardScore[] leaderboard)
	{
		this.request = null;
		
		// A null result is treated as empty, which leaves every row blank.
		int len = leaderboard == null? 0 : leaderboard.Length;
		
		int i;
		
		for(i = 0; i < len; i++)
		{
			// Entries beyond the available rows are dropped.
			if (i >= this.positionsValues.Length) break;
			
			this.playerNamesValues[i].text = leaderboard[i].playerName;
			
			// Position 0 shows the none mark for both position and points.
			if ( leaderboard[i].position == 0 )
			{
				this.positionsValues[i].text = Trl.Get("tNetScoreNoneMark");
				this.pointsValues[i].text = Trl.Get("tNetScoreNoneMark");
			}
			else
			{
				this.positionsValues[i].text = Trl.GetFormat("tNetPositionValueFormat",leaderboard[i].position.ToString());
				this.pointsValues[i].text = leaderboard[i].points.ToString();
			}
			
			// Each filled row gets its colour and style set explicitly, since labels are reused
			// and may still carry an earlier highlight.
			if (leaderboard[i].account_id == CloudSave_UserSession.logged_account_id)
			{
				this.positionsValues[i].color = this.ourScoreFontColor;
				this.playerNamesValues[i].color = this.ourScoreFontColor;
				this.pointsValues[i].color = this.ourScoreFontColor;
				
				this.positionsValues[i].fontStyle = this.ourScoreFontStyle;
				this.playerNamesValues[i].fontStyle = this.ourScoreFontStyle;
				this.pointsValues[i].fontStyle = this.ourScoreFontStyle;
			}
			else
			{
				this.positionsValues[i].color = this.normalFontColor;
				this.playerNamesValues[i].color = this.normalFontColor;
				this.pointsValues[i].color = this.normalFontColor;
				
				this.positionsValues[i].fontStyle = this.normalFontStyle;
				this.playerNamesValues[i].fontStyle = this.normalFontStyle;
				this.pointsValues[i].fontStyle = this.normalFontStyle;
			}
		}
		
		// i continues from where the fill loop stopped.
		for(; i < this.positionsValues.Length; i++)
		{
			this.positionsValues[i].text = string.Empty;
			this.playerNamesValues[i].text = string.Empty;
			this.pointsValues[i].text = string.Empty;
		}
	}
	
	public virtual void CallbackGetScoreLeaderboardError(MultiplayerWWWErrorCode e)
	{
		this.request = null;
		
		UnityEngine.Debug.Log("CallbackGetScoreLeaderboardError: "+e);
	}
}
