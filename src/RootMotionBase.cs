/*
 * Gives a character per-animation root motion offsets read from a binary asset and reports how far
 * the root moves between two frames of one animation. Load gets the data through the shared
 * RootMotionMng cache, which counts references per asset name, and Free or OnDestroy hand that
 * reference back. GetAniDistance samples the motion list at two fractional frames by linear
 * interpolation and zeroes any axis whose bit is not set in calcAxis.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 루트 모션 계산 클래스
/// </summary>
public class RootMotionBase : MonoBehaviourEx
{
    /// <summary>
    /// Bit values combined in calcAxis; GetAniDistance keeps the axes whose bits are set and zeroes
    /// the rest.
    /// </summary>
    public enum IgnoreAniDistanceAxis
    {
        none    = 0,
        x       = 1,
        y       = 2,
        z       = 4,
        all     = 7,
    }
    
    private Dictionary<string, List<Vector3>> dicMotionDatas = null;

    private string              loadedFileName  = string.Empty;
    public  IgnoreAniDistanceAxis   calcAxis        { get; set; }

	public int 					fps { get; protected set; }
	
	/// <summary>
	/// 루트 모션 위치할 본의 이름
	/// </summary>
	public List<string>         listRootBones   = new List<string>() { "bip01", "bip001", "bip002" };

	/// <summary>
	/// preload 된 루트 모션
	/// </summary>
	public TextAsset            rootMotionData;
    
    // unity - method : Awake
    protected override void Awake()
    {
        base.Awake();
        
        // The default x | z equals 5, so motion on y is zeroed.
        calcAxis        = IgnoreAniDistanceAxis.x | IgnoreAniDistanceAxis.z;

        // An asset assigned in the inspector is loaded during Awake.
        if( rootMotionData != null )
        {
            Load( rootMotionData );
        }
    }
    
    // unity - method : Start
    protected override void Start()
    {
        base.Start();
    }

	public void Load( string fullPathName )
	{
		TextAsset textAsset = SundriesFunc.LoadResource<TextAsset>( fullPathName );
		if( textAsset == null )
			return;
		
		Load( textAsset );
	}
    
    /// <summary>
    /// convert from "rm" file
	/// 리소스 매니저에 load 된 에셋(rootMotionData)만 계산한다
    /// </summary>
    public void Load( TextAsset textAsset )
    {
		if( textAsset == null )
			return;

        // A second Load is ignored while data is held, so Free must run first to switch assets.
        if( dicMotionDatas != null && loadedFileName != string.Empty )
        {
            return;
        }
        
        loadedFileName = textAsset.name;
        int tempFps = 0;
        dicMotionDatas = RootMotionMng.Instance.LoadRootMotion( textAsset, out tempFps );
        fps = tempFps;

        // The reference is dropped after loading because the data now lives in the RootMotionMng
        // cache.
        rootMotionData = null;
    }
    
    public bool isLoaded
    {
        get { return ( string.IsNullOrEmpty( loadedFileName ) )? false : true; }
    }
    
    public void Free()
    {
        if( string.IsNullOrEmpty( loadedFileName ) )
            return;
        
        RootMotionMng.Instance.FreeRootMotion( loadedFileName );
        loadedFileName = string.Empty;
        dicMotionDatas = null;
    }
    
    public void OnDestroy()
    {
        // FreeRootMotion ignores an empty name, so a component that never loaded, or was already
        // freed, releases nothing here.
        RootMotionMng.Instance.FreeRootMotion( loadedFileName );
    }
    
    /// <summary>
    /// 애니메이션간 위치 차이 계산
    /// </summary>
    public Vector3 GetAniDistance( string aniName, float prevFrame, float curFrame )
    {
		if( dicMotionDatas == null )
			return Vector3.zero;

        List<Vector3> listTempMove = null;
       	if( !dicMotionDatas.TryGetValue( aniName, out listTempMove ) )
        {
			return Vector3.zero;
        }
        
        // Example: for prevFrame 1.5 and curFrame 2.0, the result is entry 2 minus the midpoint of
        // entries 1 and 2.
        Vector3 retVec = GetInterpolationValue( listTempMove, curFrame ) - GetInterpolationValue( listTempMove, prevFrame );
        
        if( ( calcAxis & IgnoreAniDistanceAxis.x ) == 0 ) { retVec.x = 0.0f; }
        if( ( calcAxis & IgnoreAniDistanceAxis.y ) == 0 ) { retVec.y = 0.0f; }
        if( ( calcAxis & IgnoreAniDistanceAxis.z ) == 0 ) { retVec.z = 0.0f; }
        
        return retVec;
    }
    
    /// <summary>
	/// frame 사이의 값을 얻는다
	/// value( key - 0 ) = Vector3.zero로 한다.
    /// </summary>
    private Vector3 GetInterpolationValue( List<Vector3> listPos, float frame )
    {
        // Lerps between the entries at the integer part of frame and the next index, where index 0
        // is the zero entry added by the loader. An index past either end throws, and the catch
        // answers with the last entry, which is the final position.
        try
        {
            int temp = (int) frame;            
            return Vector3.Lerp( listPos[ temp ], listPos[ temp + 1 ], frame - temp );
		}
        catch
        {
            return listPos[ listPos.Count - 1 ];
        }
    }
}
