/*
 * Drives the in-game UI from game signals. It hides the loading screen once the track loads,
 * redraws the score, multiplier and orb count from the shared DataGameSession, and on game over
 * fades the screen and shows the finish panel. Second-chance signals swap the gameplay panels for
 * the second-chance screen. Buttons restart the scene, go to the menu or open a share sheet.
 */
using DG.Tweening;
using Homebrew;
using TilesHop;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Assets.SimpleLocalization;
using VoxelBusters.NativePlugins;

namespace TilesHop
{
public class UIController : ReceiverMonoBehavior, IReceive<SignalGame>, IReceive<SignalAddScore>, IReceive<SignalCollectable>,IReceive<SignalTrackLoaded>, IReceive<SignalSecondChance>
{
    public Image FadeScreen;
    public float FadeValue = 0.65f;
    [Space]
    public GameObject FinishPanel;
    public GameObject LoadingScreen;
	public UISecondChance SecondChanceScreen;

	
    [Space]
    public GameObject OrbsPanel;
    public TextMeshProUGUI TextBallsCounter;
    public GameObject ProgressPanel;
    public UIScorePanel ScorePanel;
    
    void Awake()
    {
        // The loading screen stays visible until SignalTrackLoaded arrives.
        LoadingScreen.SetActive(true);
        FinishPanel.SetActive(false);
        FadeScreen.gameObject.SetActive(false);
    }

    public void OnClickShare()
    {
        #pragma warning disable 0618
        ShareSheet shareSheet = new ShareSheet();
        // The share text is localised from the sharing key, filled with Session's last known score
        // and track name.
        long scoreToShare = Session.Instance.LastKnownScore;
        string trackNameToShare = Session.Instance.LastKnownTrackName;
        string textToShare = LocalizationManager.Localize("key_sharing_text_android", scoreToShare, trackNameToShare) + "\nhttps://play.google.com/store/apps/details?id=com.example.rhythmhop";
        shareSheet.Text = textToShare;

        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(shareSheet, FinishedSharing);
        #pragma warning restore 0618
    }

    void FinishedSharing(eShareResult _shareResult) { Debug.Log("Finish Sharing"); }

    public void OnClickRestart()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void OnClickMenu()
    {
        SceneManager.LoadScene("MenuScene");
    }


    public void HandleSignal(SignalGame arg)
    {
        if(arg.State == GameState.GAMEOVER)
        {
            OrbsPanel.SetActive(false);
            ProgressPanel.SetActive(false);
            Fade(true);
            FinishPanel.SetActive(true);
            ScorePanel.UpdateMultiplier(1);
        }
    }

    /// <summary>
    /// Fading in enables the overlay and tweens its alpha to FadeValue over half a second. Fading
    /// out tweens to zero and disables the overlay only when that tween completes, so it stays
    /// visible during the fade.
    /// </summary>
    private void Fade(bool active)
    {
        if (active)
        {
            FadeScreen.gameObject.SetActive(true);
            FadeScreen.DOFade(FadeValue, 0.5f);
        }
        else
        {
            FadeScreen.DOFade(0,0.5f).OnComplete(()=> { FadeScreen.gameObject.SetActive(false); });
        }

    }

    public void HandleSignal(SignalAddScore arg)
    {
        // The score comes from DataGameSession, not from the signal. The multiplier is redrawn
        // only when the signal says it changed.
        DataGameSession session = Common.InstanceBox.Get<DataGameSession>();
        ScorePanel.UpdateScore(session.Score);
        if(arg.IsChangedMultiplier)
            ScorePanel.UpdateMultiplier(session.Multiplier);
    }

    public void HandleSignal(SignalCollectable arg)
    {
        TextBallsCounter.text = Common.InstanceBox.Get<DataGameSession>().CollectedOrbsCount.ToString();
    }

    public void HandleSignal(SignalTrackLoaded arg)
    {
        LoadingScreen.SetActive(false);
    }

    
	public void HandleSignal(SignalSecondChance signal)
	{
		if (signal.Code == SignalSecondChance.CODE_ASK)
		{
			OrbsPanel.SetActive(false);
            ProgressPanel.SetActive(false);
            ScorePanel.gameObject.SetActive(false);

            SecondChanceScreen.gameObject.SetActive(true);
			Fade(true);
			SecondChanceScreen.StartThinking();
		}
		else if(signal.Code == SignalSecondChance.CODE_CONTINUE || signal.Code == SignalSecondChance.CODE_CANCEL)
		{
            ScorePanel.gameObject.SetActive(true);
            SecondChanceScreen.gameObject.SetActive(false);
		}

        // CANCEL only restores the score panel and hides the second-chance screen, leaving the
        // fade and the hidden panels as ASK set them. CONTINUE also shows the orb and progress
        // panels and fades the overlay out.
        if(signal.Code == SignalSecondChance.CODE_CONTINUE)
		{
            OrbsPanel.SetActive(true);
            ProgressPanel.SetActive(true);
			Fade(false);
		}
	}
}
}
