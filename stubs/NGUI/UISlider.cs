// Stands in for NGUI's UISlider: a draggable progress bar.
public class UISlider : UIProgressBar
{
}
