/*
 * Caches root motion data decoded from binary TextAssets, keyed by asset name and shared by
 * reference count among RootMotionBase components. For a known name, LoadRootMotion returns the
 * cached dictionary and raises the count. Otherwise it parses the bytes and stores them with a
 * count of 1 and a hierarchy object whose name shows the count. FreeRootMotion lowers the count
 * and, at zero, clears the data, destroys that object and removes the entry.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// 루트모션이 리소스매니저에 로드된건 여기서 관리
/// </summary>
internal class RootMotionMng : Singleton<RootMotionMng>
{
    private class PreloadData
    {
        public int                                  refCount;		// reference counter
        public Dictionary<string, List<Vector3>>    dicRootMotionDatas;	// root motion datas
		/// <summary>
		/// Empty scene object under the manager's root, renamed to show the asset name and current
		/// reference count.
		/// </summary>
		public GameObject							hierarchy;
		public int									fps;
    }
    
    private Dictionary<string, PreloadData> dicRootMotions = new Dictionary<string, PreloadData>();
    
    private RootMotionMng() {}

    /// <summary>
	/// root motion 캐쉬데이터 읽음. 
	/// 한번 읽은건 다시 읽지않고 메모리에 가지고 있다가 리턴한다.
    /// </summary>
    public Dictionary<string, List<Vector3>> LoadRootMotion( TextAsset textAsset, out int dataFps )
    {
        // illegal request check
		dataFps = 0;
        if( textAsset == null )
            return null;

        // check already loaded
        PreloadData preloadData = null;
        // Every caller receives the same dictionary instance for a name, so a change made through
        // one caller is seen by all.
        if( dicRootMotions.TryGetValue( textAsset.name, out preloadData ) )
        {
            preloadData.refCount++;
            preloadData.hierarchy.name = string.Format( "{0} - RefCount : {1}", textAsset.name, preloadData.refCount );
			dataFps = preloadData.fps;
            return preloadData.dicRootMotionDatas;
        }

        Dictionary<string, List<Vector3>> dicMotionDatas = new Dictionary<string, List<Vector3>>();

        // load from memory
        MemoryStream    memoryStream;
        BinaryReader    binaryReader;
        {
            // Read in order: an int fps, an int animation count, then for each animation a
            // length-prefixed string name, an int frame count and that many three-float positions.
            memoryStream = new MemoryStream( textAsset.bytes );
            binaryReader = new BinaryReader( memoryStream );

            // read frame per second
			dataFps = binaryReader.ReadInt32();

            // read animation count
            int     numAni = binaryReader.ReadInt32();
            for( int aniIndex = 0; aniIndex < numAni; ++aniIndex )
            {
                // read animation name
                string          aniName     = binaryReader.ReadString();
                
                // create motion position data
                List<Vector3>   listMotionData = new List<Vector3>();
                int             numMotionData  = binaryReader.ReadInt32();
                // A leading zero position makes index 0 the start, so recorded frame n sits at
                // index n and a list of n frames has n+1 entries.
                listMotionData.Add( Vector3.zero );    // dummy 1
                for( int i = 0; i < numMotionData; i++ )
                {
                    listMotionData.Add( new Vector3( binaryReader.ReadSingle(), binaryReader.ReadSingle(), binaryReader.ReadSingle() ) );
                }
                // Add throws on a repeated animation name, which ends the load before anything is
                // cached.
                dicMotionDatas.Add( aniName, listMotionData );
            }

            binaryReader.Close();
            memoryStream.Dispose();
            memoryStream = null;
        }

        // create hierarchy
		GameObject hierarchy = null;
		hierarchy = new GameObject( string.Format( "{0} - RefCount : {1}", textAsset.name, 1 ) );
        hierarchy.transform.parent = Singleton<RootMotionMng>.rootHierarchy.transform;
        
        // save in dictionary
        dicRootMotions.Add( textAsset.name, new PreloadData() { refCount = 1, dicRootMotionDatas = dicMotionDatas, hierarchy = hierarchy, fps = dataFps } );
        
        return dicMotionDatas;
    }
        
    public void FreeRootMotion( string fileName )
    {
        if( string.IsNullOrEmpty( fileName ) )
            return;
        
        PreloadData preloadData = null;
        if( !dicRootMotions.TryGetValue( fileName, out preloadData ) )
            return;
        
        // At zero or below, the data is cleared, which also empties the dictionary held by any
        // component that still refers to it.
        --preloadData.refCount;
        if( preloadData.refCount <= 0 )
        {
            preloadData.dicRootMotionDatas.Clear();
            preloadData.dicRootMotionDatas  = null;
            
            if( preloadData.hierarchy != null )
                SundriesFunc.DestroyImmediate( preloadData.hierarchy );
            
            dicRootMotions.Remove( fileName );
        }
    }
}
