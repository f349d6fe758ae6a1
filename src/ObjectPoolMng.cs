/*
 * Keeps pools of inactive copies of prefabs, keyed by the prefab's name, so game code can take a
 * copy with Instantiate and hand it back with Destroy instead of creating and destroying objects.
 * Each pool's PoolInfo holds a stack of idle copies, usage counters, the prefab's local transform
 * values and a root object in the scene hierarchy whose name shows the free and total counts.
 * CreateStackObject builds copies and attaches an ObjectPoolComponent tied to the PoolInfo. A copy
 * comes back through Destroy(ObjectPoolComponent), which pushes it onto the stack and lowers
 * usingCount. Allocation, Deallocation, FlushPools and ResetPools size or tear down pools around
 * scene changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Unity3D - Object Pooling
/// </summary>

public class ObjectPoolMng : Singleton<ObjectPoolMng>
{
	/// <summary>
	/// Bookkeeping for one pool: capacity counts every copy the pool owns, idle or in use, and
	/// usingCount counts those handed out, so capacity minus usingCount is the number waiting in
	/// stkObjects.
	/// </summary>
	public class PoolInfo
	{
		public int                  capacity;
		public int                  usingCount;
		/// <summary>
		/// Raised by MarkLossPool for copies that left the pool for good; those copies are also
		/// taken out of capacity and usingCount.
		/// </summary>
		public int                  lossCount;
        public GameObject           objLoaded;
		public Stack<GameObject>    stkObjects;
		/// <summary>
		/// Local position, scale and Euler rotation of the prefab, reapplied to each copy that
		/// Instantiate hands out.
		/// </summary>
		public Vector3              loadedPos;
		public Vector3              loadedScale;
		public Vector3              loadedRotation;

		/// <summary>
		/// Parent object for this pool under the manager's root; idle copies sit beneath it and
		/// UpdateHierarchy rewrites its name.
		/// </summary>
		public GameObject           rootHierarchy;
	
		public void UpdateHierarchy()
		{
			if( rootHierarchy == null )
				return;
		
			// Example: a prefab named Bullet with capacity 10, 3 copies in use and 1 lost gives
			// "Bullet (7/10) Loss:1".
			rootHierarchy.name = string.Format( "{0} ({1}/{2}) Loss:{3}", (objLoaded == null)? "Unknown" : objLoaded.name, (capacity - usingCount), capacity, lossCount );
		}
	};

	/// <summary>
	/// Pools keyed by the prefab's name, so two prefabs with the same name share one pool and one
	/// template.
	/// </summary>
	private Dictionary<string, PoolInfo>   dicPools = new Dictionary<string, PoolInfo>();

	private ObjectPoolMng() {}

	public override void Initialization()
	{
		base.Initialization();
	}

	public override void Finalization()
	{
		ResetPools();
       
		base.Finalization();
	}

	// *Game Scene Initialize
	public void Allocation( GameObject objLoaded, int capacity, bool useInstantiateLoaded = false )
	{
		// An unknown name builds a new pool holding capacity copies; a known name has its pool
		// grown or shrunk toward capacity.
		if( !dicPools.ContainsKey( objLoaded.name ) )
		{
			PoolInfo poolInfo = CreatePoolInfo( objLoaded, capacity );

			// With useInstantiateLoaded, the passed object is parked under the pool root and
			// deactivated, and it still serves as the template for later copies.
			if( useInstantiateLoaded )
			{
				poolInfo.objLoaded.transform.parent = poolInfo.rootHierarchy.transform;
				poolInfo.objLoaded.SetActive( false );
			}
		}
		else
		{
			PoolInfo poolInfo = dicPools[ objLoaded.name ];
			if( poolInfo.capacity < capacity )
			{
				// Copies are added one at a time, and CreateStackObject raises capacity on each
				// pass, which ends the loop; for example, capacity 5 with a request of 8 adds 3
				// copies.
				while( poolInfo.capacity < capacity )
				{
					CreateStackObject( poolInfo );
				}
			}
			else if( poolInfo.capacity > capacity )
			{
				// Shrinking destroys idle copies only, so when the stack runs empty, capacity
				// stays above the request by the number of copies still in use.
				while( poolInfo.capacity > capacity )
				{
					// 넣어진 녀석만 없애준다 : stkObjects
					if( poolInfo.stkObjects.Count <= 0 )
						break;

					DestroyStackObject( poolInfo );
				}
			}

			poolInfo.UpdateHierarchy();
		}
	}

	// *Game Scene Shutdown
	public void Deallocation( GameObject objLoaded )
	{
		// Destroys the idle copies and the pool root, then removes the pool; copies in use were
		// unparented by Instantiate, so they are neither in the stack nor under the root.
		string name = objLoaded.name;
		if( !dicPools.ContainsKey( name ) )
			return;
		
		PoolInfo poolInfo = dicPools[ name ];
		foreach( GameObject go in poolInfo.stkObjects )
		{
			if( go == null )
				continue;
			
			UnityEngine.Object.DestroyImmediate( go );
		}
		
		if( poolInfo.rootHierarchy != null )
			UnityEngine.Object.DestroyImmediate( poolInfo.rootHierarchy );
		
		dicPools.Remove( name );
	}

	public void ResetPools()
	{
		Debug.LogWarning( "ObjectPoolMng.ResetPools()" );
        
		// Runs the same teardown as Deallocation for every pool and empties the dictionary
		// afterwards, since removing entries inside the foreach would break the enumeration.
		foreach (KeyValuePair<string, PoolInfo> iter in dicPools)
		{
			foreach (GameObject go in iter.Value.stkObjects)
			{
				if (go == null)
					continue;

				UnityEngine.Object.DestroyImmediate(go);
			}

			if (iter.Value.rootHierarchy != null)
				UnityEngine.Object.DestroyImmediate(iter.Value.rootHierarchy);

			iter.Value.stkObjects.Clear();
		}
		dicPools.Clear();
    }

	public GameObject Instantiate( GameObject objLoaded, Vector3 pos, Quaternion rot, int defaultPoolSize = 5 )
	{
        // Takes a copy from the other overload, then replaces the transform values it set from the
        // prefab with the given world position and rotation.
        GameObject objReturn = Instantiate(objLoaded, defaultPoolSize);

        if (objReturn == null)
            return null;

		objReturn.transform.position	= pos;
		objReturn.transform.rotation	= rot;

		return objReturn;
	}
	
	public GameObject Instantiate( GameObject objLoaded, int defaultPoolSize = 5 )
	{
		if( objLoaded == null )
			return null;
		
		PoolInfo poolInfo;
		// The first request for an unknown prefab creates its pool with defaultPoolSize copies.
		if( !dicPools.ContainsKey( objLoaded.name ) )
		{
			poolInfo = CreatePoolInfo( objLoaded, defaultPoolSize );
		}
		else
		{
			poolInfo = dicPools[ objLoaded.name ];
		}
		
		if( poolInfo == null )
			return null;
		
		// An empty stack adds one copy, so the pool's capacity grows with demand.
		if( poolInfo.stkObjects.Count == 0 )
		{
			CreateStackObject( poolInfo );
		}
		
		GameObject objReturn = poolInfo.stkObjects.Pop();
		
		if( objReturn == null )
			return null;

		// Detached from the pool root, so the copy sits at the top level of the scene while it is
		// in use.
		objReturn.transform.SetParent( null );

		objReturn.SetActive( true );
		
		// Cleared here and set again by Destroy(ObjectPoolComponent), so the flag tells whether
		// the copy is currently back in the pool.
		objReturn.GetComponent<ObjectPoolComponent>().destroyed = false;

		// With no parent, these local values act as world values, so every copy starts from the
		// prefab's transform.
		objReturn.transform.localPosition 	= poolInfo.loadedPos;
		objReturn.transform.localEulerAngles 	= poolInfo.loadedRotation;
		objReturn.transform.localScale		= poolInfo.loadedScale;

		// Copies carrying MonoBehaviourEx get Awake sent again to rerun their setup, and
		// recycleFirstFrame is set on the reused object.
		MonoBehaviourEx behaviourEx = objReturn.GetComponent<MonoBehaviourEx>();
		if( behaviourEx )
		{
			objReturn.SendMessage( "Awake", SendMessageOptions.DontRequireReceiver );

			behaviourEx.recycleFirstFrame = true;
		}
		
		poolInfo.usingCount++;
		poolInfo.UpdateHierarchy();
		
		return objReturn;
	}
	
	/// <summary>
	/// Objects without ObjectPoolComponent are destroyed through Unity: a negative t destroys them
	/// at once, and otherwise they are destroyed after t seconds. Pooled objects go to PoolDestroy,
	/// with negative delays clamped to 0.
	/// </summary>
	public void Destroy( GameObject objInst, float t = 0 )
	{
		if( objInst == null )
			return;
		
		ObjectPoolComponent poolComponent = objInst.GetComponent<ObjectPoolComponent>();
		if( poolComponent == null )
		{
			if( t < 0 )
				UnityEngine.Object.DestroyImmediate( objInst );
			else
				UnityEngine.Object.Destroy( objInst, t );
		}
		else
		{
			poolComponent.PoolDestroy( (t>0)? t : 0.0f );
		}
	}
	
	// Destroy from Pool Component
	public void Destroy( ObjectPoolComponent poolBase )
	{
		// error handling
		if( poolBase == null || poolBase.gameObject == null || poolBase.poolInfo == null )
			return;

		// OnDestroy is sent so scripts can run their cleanup, and destroyCallPoolManager is true
		// only while that message runs.
		poolBase.destroyCallPoolManager = true;
		poolBase.gameObject.SendMessage( "OnDestroy", SendMessageOptions.DontRequireReceiver );
		poolBase.destroyCallPoolManager = false;
		poolBase.gameObject.SetActive( false );
		
		poolBase.destroyed = true;

		if( poolBase.poolInfo.rootHierarchy != null )
        {
            // Passing true keeps the object's world transform when it is moved under the pool
            // root.
            poolBase.gameObject.transform.SetParent( poolBase.poolInfo.rootHierarchy.transform, true );
        }
        
		// Returning the copy to the stack and lowering usingCount makes the pool's free count
		// shown in the root name go up by one.
		poolBase.poolInfo.stkObjects.Push( poolBase.gameObject );
		poolBase.poolInfo.usingCount--;
		poolBase.poolInfo.UpdateHierarchy();
	}
	
	public bool IsPoolObject( GameObject objInst )
	{
		// Returns true for any object that carries ObjectPoolComponent, whether it is idle or in
		// use.
		if( objInst == null )
			return false;
		
		ObjectPoolComponent poolComponent = objInst.GetComponent<ObjectPoolComponent>();
		if( poolComponent == null )
			return false;
		
		return true;
	}
	
	public bool IsPoolObject( string poolName )
	{
		return dicPools.ContainsKey( poolName );
	}
	
	public GameObject GetLoadedObject( GameObject objInst )
	{
		if( objInst == null )
			return null;
		
		return GetLoadedObject( objInst.name );
	}
	
	public GameObject GetLoadedObject( string objectName )
	{
		if( !dicPools.ContainsKey( objectName ) )
			return null;
		
		return dicPools[ objectName ].objLoaded;
	}
	
	private PoolInfo CreatePoolInfo( GameObject objLoaded, int capacity )
	{
		// capacity starts at 0 and CreateStackObject counts it up; the fill loop stops early if a
		// copy cannot be created.
		PoolInfo retInfo = new PoolInfo();
		
		retInfo.objLoaded               = objLoaded;
		retInfo.rootHierarchy           = new GameObject( objLoaded.name );
        // The pool root survives scene loads, so pools persist until Deallocation or ResetPools
        // removes them.
        UnityEngine.Object.DontDestroyOnLoad( retInfo.rootHierarchy );
		retInfo.rootHierarchy.transform.parent = Singleton<ObjectPoolMng>.rootHierarchy.transform;
		retInfo.stkObjects              = new Stack<GameObject>( capacity );
		retInfo.loadedPos 	            = objLoaded.transform.localPosition;
		retInfo.loadedRotation 	        = objLoaded.transform.localEulerAngles;
		retInfo.loadedScale 	        = objLoaded.transform.localScale;
		while( retInfo.capacity < capacity )
		{
			GameObject objRet = CreateStackObject( retInfo );
			if( objRet == null )
				break;
		}
		
		// Add throws on a name that is already present, so callers check ContainsKey first.
		dicPools.Add( objLoaded.name, retInfo );
		
		retInfo.UpdateHierarchy();
		
		return retInfo;
	}
	
	private GameObject CreateStackObject( PoolInfo pool )
	{
		// The copy is parented under the pool root, renamed with a "(p)" suffix and given an
		// ObjectPoolComponent linked to the pool. It is then sent OnDestroy with the flag raised
		// and deactivated before it is pushed onto the stack.
		GameObject objReturn = GameObject.Instantiate( pool.objLoaded );
		if( objReturn == null )
			return null;
		
		ObjectPoolComponent poolComponent;

		objReturn.transform.SetParent( pool.rootHierarchy.transform, true );
		objReturn.name			= pool.objLoaded.name + "(p)";
		poolComponent			= objReturn.AddComponent<ObjectPoolComponent>();
		poolComponent.Initialize( pool );
		poolComponent.destroyCallPoolManager = true;
		objReturn.SendMessage( "OnDestroy", SendMessageOptions.DontRequireReceiver );
		poolComponent.destroyCallPoolManager = false;
		objReturn.SetActive( false );
		
		// initialize
		pool.stkObjects.Push( objReturn );
		// Raised for every new copy, including a copy that Instantiate pops straight away.
		pool.capacity++;
		pool.UpdateHierarchy();
		
		return objReturn;
	}
	
	private void DestroyStackObject( PoolInfo pool )
	{
		if( pool.stkObjects.Count == 0 )
			return;
		
		// Pops one idle copy, raises destroyCallPoolManager and then destroys the copy
		// immediately, lowering capacity to match.
		GameObject objInst = pool.stkObjects.Pop();
		objInst.GetComponent<ObjectPoolComponent>().destroyCallPoolManager = true;
		UnityEngine.Object.DestroyImmediate( objInst );
		pool.capacity--;
	}
	
	// * ObjectPoolComponent when loss destroy called
	public void MarkLossPool( PoolInfo pool )
	{
		// A lost copy was in use and is gone, so it leaves both capacity and usingCount, and the
		// idle count does not change.
		pool.lossCount++;
		pool.capacity--;
		pool.usingCount--;
		pool.UpdateHierarchy();
	}

	// *Game Scene Shutdown
	public void FlushPools()
	{
		// Only pools with no copies in use are deallocated. The templates are collected first
		// because Deallocation removes dictionary entries, which cannot happen during the foreach.
		List<GameObject> listDeallocation = new List<GameObject>();
		foreach(KeyValuePair<string, PoolInfo> iter in dicPools)
		{
			if( iter.Value.usingCount != 0 )
				continue;

			listDeallocation.Add( iter.Value.objLoaded );
		}

		foreach( GameObject go in listDeallocation )
		{
			Deallocation( go );
		}
	}
}
