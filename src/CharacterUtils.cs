/*
 * Copies hit-reaction FX arrays and audio from a provider object's HitOnFX and HitOnAudio
 * components into the normal, crit, block, breakAttack and backAttack slots of a HitOnInfo. It
 * also registers the state FX names of those same five FX arrays with CharacterManager for
 * preloading.
 */
using UnityEngine;

public static class CharacterUtils
{
	/// <summary>
	/// 设置攻击附赠信息
	/// </summary>
	public static void SetupHitOnInfo(HitOnInfo info, GameObject provider)
	{
		// A null info or provider makes the call do nothing. The info's five slot objects must
		// already exist, because they are written to directly.
		if(info == null || provider == null)
			return;
		
		// FX and audio are handled independently. If the provider has only one of the two
		// components, only that half of each slot is overwritten and the rest keeps its earlier
		// value.
		HitOnFX fx = provider.GetComponent<HitOnFX>();
		if(fx != null)
		{
			info.normal.FXs = fx.FXs;
			info.crit.FXs = fx.critFXs;
			info.block.FXs = fx.blockFXs;
			info.breakAttack.FXs = fx.breakAttackFXs;
			info.backAttack.FXs = fx.backAttackFxs;
		}
		
		HitOnAudio audio = provider.GetComponent<HitOnAudio>();
		if(audio != null)
		{
			info.normal.audio = audio.audioClip;
			info.crit.audio = audio.critAudioClip;
			info.block.audio = audio.blockAudioClip;
			info.breakAttack.audio = audio.breakAttackAudioClip;
			info.backAttack.audio = audio.backAttackAudioClip;
		}
	}
	
	/// <summary>
	/// 预载伤害受影响的FX
	/// </summary>
	public static void PreloadHitOnFXs(GameObject effectProvider)
	{
		if(effectProvider == null)
			return;
		
		HitOnFX hitOnSetting = effectProvider.GetComponent<HitOnFX>();
		if(hitOnSetting == null)
			return;
		
		PreloadBaseFXs(hitOnSetting.FXs);
		PreloadBaseFXs(hitOnSetting.critFXs);
		PreloadBaseFXs(hitOnSetting.blockFXs);
		PreloadBaseFXs(hitOnSetting.breakAttackFXs);
		PreloadBaseFXs(hitOnSetting.backAttackFxs);
	}
	
	/// <summary>
	/// 预载指定FX
	/// </summary>
	public static void PreloadBaseFXs(BaseFX[] fxs)
	{
		// Null and empty arrays are skipped. Entries themselves are read directly, so every
		// element is expected to be non-null.
		if(fxs == null || fxs.Length == 0)
			return;
		
		foreach(BaseFX fx in fxs)
		{
			CharacterManager.AddPreloadFX(fx.stateFXName);
		}
	}
}
