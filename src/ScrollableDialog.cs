/*
 * Base for scrolling dialogs; it sets both clipping masks' height to the content length plus 80
 * (25 gives 105) and rebuilds them, and lengths of zero or less leave the masks unchanged.
 */
using UnityEngine;

public class ScrollableDialog : Dialog
{
    [SerializeField] protected tk2dUIMask MaskUp;
    [SerializeField] protected tk2dUIMask MaskDown;

    protected void InitMaskSizes(float contentLength)
    {
        if (contentLength <= 0)
            return;

        MaskUp.size = new Vector2(MaskUp.size.x, contentLength + 80);
        MaskUp.Build();
        MaskDown.size = new Vector2(MaskDown.size.x, contentLength + 80);
        MaskDown.Build();
    }
}
