// Stand-in for NGUI's UISlider (Tasharen): a progress bar the player drags.
public class UISlider : UIProgressBar
{
}
