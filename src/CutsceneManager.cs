/*
 * Plays one cutscene at a time, holding a pending cutscene until an optional black-screen fade-in
 * runs and then promoting it to the playing one. Starting a cutscene pauses the scene, hides the
 * GUI and disables the main camera; its finish event undoes that, fades out, broadcasts stage and
 * tutorial messages and fires the waiting callback. WaitPlayingCutscene stores a single callback,
 * so a second call before the finish replaces the first. Stop stops and forgets both cutscenes but
 * leaves the pause state and stored callback untouched.
 */
using LuaInterface;
using System;
using CinemaDirector;
using UnityEngine;

public class CutsceneManager : Singleton<CutsceneManager>
{
	private Cutscene pendingCutscene;
	private Cutscene playingCutscene;
	private Action onFinishedCallback;

    /// <summary>
    /// When false, finishing a cutscene restores GUI and camera but leaves SceneManager paused.
    /// </summary>
    public bool needResumeGameOnFinished = true;

	public void Play(Cutscene cutscene)
	{
		if (!cutscene)
		{
			return;
		}
		if (playingCutscene)
		{
			playingCutscene.Stop();
		}
		pendingCutscene = cutscene;
		playingCutscene = null;

		PlayImpl();
	}

	public void Stop()
	{
		if (playingCutscene)
		{
			playingCutscene.Stop();
		}
		pendingCutscene = null;
		playingCutscene = null;
	}

	/// <summary>
	/// This interface is designed to wait a playing or pending cutscene to be finished
	/// and then perform a callback, such as "ForwardNextGroupEnterFight"
	/// </summary>
	/// <param name="onFinished"></param>
	public void WaitPlayingCutscene(Action onFinished)
	{
		if (pendingCutscene || playingCutscene)
		{
			onFinishedCallback = onFinished;
		}
		else
		{
			onFinished();
		}
	}
	
	private void PlayImpl()
	{
		Action action = () =>
		{
			// Rechecked inside the action because the fade may run it later, after Stop or another
			// Play has changed or cleared the pending cutscene; in that case nothing starts.
			if (pendingCutscene)
			{
				// Pause game before playing, not just pause the target hero's gameActor.
				PauseGame();
				
				playingCutscene = pendingCutscene;
				pendingCutscene = null;
				playingCutscene.Play();
				playingCutscene.CutsceneFinished += OnCutsceneFinished;

                // A cutscene tagged Intro is announced as "CutsceneStarted:Intro".
                string message = string.Format("CutsceneStarted:{0}", playingCutscene.cutsceneTag);
				DebugEx.LogFormatted("[Cutscene] {0}", message);
                Messenger.Broadcast<string>("OnStageEvent", message);
			}
		};
		if (LuaFunctionHelper.FadeInBlackScreen != null)
		{
			LuaFunctionHelper.FadeInBlackScreen(action);
		}
		else
		{
			action();
		}
	}

	private void OnCutsceneFinished(object sender, CutsceneEventArgs e)
	{
		if (playingCutscene)
		{
			playingCutscene.CutsceneFinished -= OnCutsceneFinished;
			
			// Resume game immediately after cutscene played
			ResumeGame();

			if (LuaFunctionHelper.FadeOutBlackScreen != null)
			{
                LuaFunctionHelper.FadeOutBlackScreen(null);
			}

            string message = string.Format("CutsceneCompleted:{0}", playingCutscene.cutsceneTag);
			DebugEx.LogFormatted("[Cutscene] {0}", message);
            Messenger.Broadcast<string>("OnStageEvent", message);
            Messenger.Broadcast<string>("TutorialEvent", message);
			playingCutscene = null;

			if (onFinishedCallback != null)
			{
				// The field is cleared before invoking, so a callback that calls
				// WaitPlayingCutscene again registers a new callback that is not wiped afterwards.
				Action callback = onFinishedCallback;
				onFinishedCallback = null;
				callback();
			}
		}
	}

	private void PauseGame()
	{
        SceneManager.Pause();
        ZENVOVIO.GameManager.Instance.EnableGUI(false);
        Singleton<GameMainCamera>.Instance.SetEnabled(false);
	}

	private void ResumeGame()
	{
        if (needResumeGameOnFinished)
        {
            SceneManager.Resume();
        }
        ZENVOVIO.GameManager.Instance.EnableGUI(true);
        Singleton<GameMainCamera>.Instance.SetEnabled(true);
	}
}
