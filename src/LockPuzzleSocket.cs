using UnityEngine;

/// <summary>
/// LockPuzzleSocket objects are board specific objects that completion of the lock puzzle requires to solve.
/// </summary>
public class LockPuzzleSocket : MonoBehaviour
{
	/// <summary>
	/// This component only holds these values. Nothing in it updates them.
	/// </summary>
	public bool IsOccupied { get { return _isOccupied; } set { _isOccupied = value; } }
	public int LocationX { get { return _locationX; } set { _locationX = value; } }
	public int LocationY { get { return _locationY; } set { _locationY = value; } }

	bool _isOccupied;

	int _locationX;
	int _locationY;
}
