using UnityEngine;

/// <summary>
/// Base of movement
/// </summary>
public class MAMovementBase : MonoBehaviourEx {
	/// <summary>
	/// Direction enum
	/// </summary>
	public enum TraceDirection {
		/// <summary>
		/// Forward
		/// </summary>
		Forward,

		/// <summary>
		/// Backward
		/// </summary>
		Backward,
	}
	
	/// <summary>
	/// TraceBase
	/// </summary>
	public TraceLine traceBase { get; protected set; }
    
	/// <summary>
	/// Direction
	/// </summary>
	public TraceDirection traceDirection;
	
	/// <summary>
	/// The scheduled movement amount
	/// </summary>
	public Vector3 movement {
		// Pending movement for this frame; MABipedalism consumes it and zeroes it in Update.
		get;
		set;
	}

	/// <summary>
	/// Is the end point of the locus line?
	/// </summary>
	public bool endOfTrace {
		get;
		protected set;
	}
}
