/*
 * Shows the achievements panel, building its items on the first show, and hides the panel when the
 * dialog closes.
 */
using UnityEngine;

public class AchivementsDialog : Dialog {

	[SerializeField]
	private AchievementsPanel PanelAchievements;

	protected override void OnShow() {
		PanelAchievements.Initialize();
		PanelAchievements.Show();
    }

	public void onClose(){

		ResultState = Dialog.Result.Close;
		PanelAchievements.Hide ();


	}




}
