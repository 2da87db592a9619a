/*
 * Reports a score to a Google Play Games leaderboard when the local user is signed in and logs
 * whether that worked. It then opens that leaderboard's UI either way.
 */
using GooglePlayGames;
using UnityEngine;


public class ShowLeaderboard : MonoBehaviour {

	string leaderboard = "LEADERBOARD_ID";
	
	public void DisplayLeaderboard (int score) {
	
		// post score
		if(Social.localUser.authenticated) {
			Social.ReportScore(score, leaderboard, success => {
				if (success) Debug.Log("Leaderboard Update Score Success");
				else Debug.Log("Leaderboard Update Score Fail");
			});
		}
		
		// show leaderboard
		((PlayGamesPlatform)Social.Active).ShowLeaderboardUI(leaderboard);
	}


}
