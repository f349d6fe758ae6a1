/*
 * Shakes the camera with a strength that rises linearly from 0 to magnitude over the first
 * startRatio of lifeTime, holds there, and falls linearly back to 0 after endRatio. Process adds
 * frame time to lifeDelta and offsets Camera.main by a random amount within ±strength on each
 * axis. The effect ends when time runs out or rootCamera is inactive. rootCamera must be assigned
 * before Process runs.
 */
using UnityEngine;

public class CEQuake : CEBase
{
    float       lifeTime;
    float       lifeDelta;
    float       startRatio;
    float       endRatio;
    float       magnitude;
    bool        destroy;

    public CEQuake(float lifeTime, float startRatio, float endRatio, float magnitude)
    {
        this.lifeTime   = lifeTime;
        this.startRatio = startRatio;
        this.endRatio   = endRatio;
        this.magnitude  = magnitude;
    }

    public override void    Process()                               
    {
        lifeDelta += Time.deltaTime;
        if ( (lifeDelta >= lifeTime) || !rootCamera.IsActive())
        {
            destroy = true;
            return;
        }
        
        // 연출값 계산
        float   val = 0f;
        
        // Example with lifeTime 2, startRatio 0.25, endRatio 0.75 and magnitude 0.4: at t=0.25,
        // val = 1/0.5·0.25·0.4 = 0.2; at t=1.8, val = 1/0.5·0.2·0.4 = 0.16.
        if ( lifeDelta < lifeTime * startRatio )
        {
            val  = 1f / (lifeTime * startRatio) * lifeDelta;
            val *= magnitude;
        }
        else if ( lifeDelta > lifeTime * endRatio )
        {
            val  = 1f / (lifeTime * (1f - endRatio)) * (lifeTime - lifeDelta);
            val *= magnitude;
        }
        else
        {
            val = magnitude;
        }
        
        // 흔들기 처리
        if ( ( val > 0.005f ) && ( Time.timeScale > 0 ) )
        {
            // Each jitter starts from rootCamera's position, so offsets never build up. Strengths
            // of 0.005 or less, or a paused timeScale, skip the move.
            Vector3     camPos      = rootCamera.transform.position;
            
            camPos.x += Random.Range( -val, val );
            camPos.y += Random.Range( -val, val );
            camPos.z += Random.Range( -val, val );
           
            Camera.main.transform.position   = camPos;
        }
    }

    public override bool IsDestroy()                                
    {
        return destroy;
    }

}
