/*
 * Blurs the camera for a fixed time. Active obtains a MotionBlur on the given camera's object,
 * applies the amount and extra-blur setting, and keeps it in mbBase. Process counts lifeDelta down
 * by frame time and sets destroy at zero or below. Deactive turns the blur off. Active has to run
 * before Process or Deactive, because both use mbBase.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class CEMotionBlur : CEBase
{
    float       lifeDelta;
    float       blurAmount;
    bool        extraBlur;
    bool        destroy;
    MotionBlur  mbBase;

    public CEMotionBlur(float lifeTime, float amount, bool extraBlur)
    {
        lifeDelta       = lifeTime;
        blurAmount      = amount;
        this.extraBlur  = extraBlur;
    }

    public override void    Active(GCameraBase camera)                 
    {
        mbBase              = SundriesFunc.GetComponent<MotionBlur>(camera.gameObject);
        mbBase.blurAmount   = blurAmount;
        mbBase.extraBlur    = extraBlur;
        mbBase.enabled      = true;
    }

    public override void    Deactive(GCameraBase camera)               
    {
        mbBase.enabled = false;
    }

    public override void    Process()                                   
    {
        lifeDelta -= UnityEngine.Time.deltaTime;
        if ( lifeDelta <= 0f )
            destroy = true;
        // The blur is re-enabled every frame while the effect lives, so anything else that
        // disables it is overridden.
        mbBase.enabled = true;
    }

    public override bool IsDestroy()                                    
    {
        return destroy;
    }
}
