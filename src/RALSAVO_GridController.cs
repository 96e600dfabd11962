/*
 * Holds the level's walkable grid as an array of columns of tile states and converts between world
 * positions and tile indices, with tile size as the scale. Single-tile reads and writes take a
 * column and a row. The X4 variants treat a 2x2 block whose largest corner is (col, row) as one
 * cell and snap positions to shared tile corners, not tile centres. Reset must run after the sizes
 * are set, because it allocates the grid and marks every tile Unavailable.
 */
using UnityEngine;

public class RALSAVO_GridController : MonoBehaviour {

	// The 2d array containing the grid
	public TileArray[] _grid;
	/// <summary>
	/// Set in Awake, so Instance stays null until then, and the last instance to wake replaces any
	/// earlier one.
	/// </summary>
	private static RALSAVO_GridController _instance = null;
	
	// The tile entity representing the ground
	public GameObject _ground;
	[SerializeField]
	private int _gridSizeX;
	[SerializeField]
	private int _gridSizeZ;
	public Color[] _editColor = new Color[] {Color.red, Color.blue, Color.green, Color.yellow, Color.cyan};
	/// <summary>
	/// World-space width of one tile; every conversion between positions and indices divides or
	/// multiplies by it.
	/// </summary>
	[SerializeField]
	private float _tileSize = 1f;
	[SerializeField]
	private float _boundsDimX = 1f;
	[SerializeField]
	private float _boundsDimZ = 1f;
	
	public static RALSAVO_GridController Instance {
		get { return _instance; }
	}
	
	public TileArray[] Grid {
		get { return _grid; }
		set { _grid = value; }
	}
	
	public int GridSizeX {
		get { return _gridSizeX; }
		set { _gridSizeX = value; }
	}
	
	public int GridSizeZ {
		get { return _gridSizeZ; }
		set { _gridSizeZ = value; }
	}

	public int MaxSideSize {
		get;
		set;
	}

	public float TileSize {
		get { return _tileSize; }
		set { _tileSize = value; }
	}

	public float BoundsDimX {
		get { return _boundsDimX; }
		set { _boundsDimX = value; }
	}
	
	public float BoundsDimZ {
		get { return _boundsDimZ; }
		set { _boundsDimZ = value; }
	}
	
	void Awake() {
		_instance = this;
	}
	
	/// <summary>
	/// Out-of-range coordinates log a warning and read as Unavailable, so callers can treat the
	/// edge of the grid as blocked.
	/// </summary>
	public TileState GetTileState(int col_, int row_) {
		if (col_ < 0 || col_ >= _gridSizeX || row_ < 0 || row_ >= _gridSizeZ) {
			Debug.LogWarning("GridController : impossible de trouver les coordonnees : "+col_+" / "+row_);
			return TileState.Unavailable;
		}
		return _grid[col_][row_];
	}
	
	/// <summary>
	/// Covers columns col_-1..col_ and rows row_-1..row_, so col_ and row_ must be at least 1. Any
	/// Unavailable tile makes the whole block Unavailable. Four matching Collector, Amplifier or
	/// Free tiles give that state. Any other mix, such as three Free tiles and one Collector, gives
	/// Busy.
	/// </summary>
	public TileState GetTileStateX4(int col_, int row_) {
		if (col_-1 < 0 || col_ >= _gridSizeX || row_-1 < 0 || row_ >= _gridSizeZ) {
			Debug.LogWarning("GridController : impossible de trouver les coordonnees : "+col_+" / "+row_ );
			return TileState.Unavailable;
		}
		if (_grid[col_][row_] == TileState.Unavailable) return TileState.Unavailable;
		if (_grid[col_-1][row_] == TileState.Unavailable) return TileState.Unavailable;
		if (_grid[col_][row_-1] == TileState.Unavailable) return TileState.Unavailable;
		if (_grid[col_-1][row_-1] == TileState.Unavailable) return TileState.Unavailable;
		
		if (_grid[col_][row_] == TileState.Collector && _grid[col_-1][row_] == TileState.Collector 
			&& _grid[col_][row_-1] == TileState.Collector && _grid[col_-1][row_-1] == TileState.Collector) 
			return TileState.Collector;
		
		if (_grid[col_][row_] == TileState.Amplifier && _grid[col_-1][row_] == TileState.Amplifier 
			&& _grid[col_][row_-1] == TileState.Amplifier && _grid[col_-1][row_-1] == TileState.Amplifier) 
			return TileState.Amplifier;
		
		if (_grid[col_][row_] == TileState.Free && _grid[col_-1][row_] == TileState.Free 
			&& _grid[col_][row_-1] == TileState.Free && _grid[col_-1][row_-1] == TileState.Free) 
			return TileState.Free;
		
		return TileState.Busy;
	}
	
	/// <summary>
	/// Unlike GetTileState, out-of-range writes are ignored without a warning.
	/// </summary>
	public void SetTileState(int col_, int row_, TileState state_){
		if (col_ < 0 || col_ >= _gridSizeX || row_ < 0 || row_ >= _gridSizeZ) {
			return;
		}
		_grid[col_][row_] = state_;
	}
	
	public void SetTileStateX4(int col_, int row_, TileState state_) {
		if (col_-1 < 0 || col_ >= _gridSizeX || row_-1 < 0 || row_ >= _gridSizeZ) {
			Debug.LogWarning("GridController : impossible de trouver les coordonnees : "+col_+" / "+row_ );
			return;
		}
		_grid[col_][row_] = state_;
		_grid[col_-1][row_] = state_;
		_grid[col_][row_-1] = state_;
		_grid[col_-1][row_-1] = state_;
	}
	
	/* "Snap" a position to the right tile */
	public Vector3 GetGridPosition(Vector3 pos_, out int posX_, out int posZ_){
		// Casting to int truncates toward zero, so with a tile size of 2, x = 5.3 gives column 2,
		// and small negative values also land in column 0.
		posX_ = (int)( pos_.x / _tileSize );
		posZ_ = (int)( pos_.z / _tileSize );
		return GetGridPosition(posX_, posZ_, pos_.y);
	}

		/* "Snap" a position to the right tile */
	public Vector3 GetGridPosition(Vector3 pos_){
		int posX_ = (int)( pos_.x / _tileSize );
		int posZ_ = (int)( pos_.z / _tileSize );
		return GetGridPosition(posX_, posZ_, pos_.y);
	}
	
	public Vector3 GetGridPosition(int posX_, int posZ_, float height_) {
		// Returns the tile centre. With a tile size of 2, column 2 maps to x = 2*2 + 1 = 5.
		return new Vector3((float)( posX_ * _tileSize + 0.5f * _tileSize ), height_, (float)( posZ_ * _tileSize + 0.5f * _tileSize));
	}
	
	public Vector3 GetGridPositionX4(Vector3 pos_) {
		// Rounding snaps to the nearest tile corner rather than the tile containing the point.
		// With a tile size of 1, x = 3.4 gives 3, the corner shared by columns 2 and 3.
		int posX_ = Mathf.RoundToInt( pos_.x / _tileSize);
		int posZ_ = Mathf.RoundToInt( pos_.z / _tileSize);
		// A corner index of 0 is raised to 1 and anything at or past the size is lowered to
		// size-1, keeping the block inside the range that the X4 accessors accept.
		if (posX_ == 0) posX_++;
		if (posX_ >= _gridSizeX) posX_ = _gridSizeX-1;
		if (posZ_ == 0) posZ_++;
		if (posZ_ >= _gridSizeZ) posZ_ = _gridSizeZ-1;
		return new Vector3((float)( posX_ * _tileSize ), pos_.y, (float)( posZ_ * _tileSize ));
	}
	
	public Vector3 GetGridPositionX4(Vector3 pos_, out int posX_, out int posZ_) {
		// Same rounding and clamping as the overload above, with the corner indices also returned
		// for use with the X4 accessors.
		posX_ = Mathf.RoundToInt( pos_.x / _tileSize);
		posZ_ = Mathf.RoundToInt( pos_.z / _tileSize);
		
		if (posX_ == 0) posX_++;
		if (posX_ >= _gridSizeX) posX_ = _gridSizeX-1;
		if (posZ_ == 0) posZ_++;
		if (posZ_ >= _gridSizeZ) posZ_ = _gridSizeZ-1;
		return new Vector3((float)( posX_ * _tileSize ), pos_.y, (float)( posZ_ * _tileSize ));
	}
	
	public Vector3 GetFreeCollectPositionAround(Vector3 gridPos_, out int posX_, out int posZ_) {
		int posX = 0;
		int posZ = 0;
		int offsetX = 0;
		int offsetZ = 0;
		// The position must fall inside the grid, because the snapped tile is indexed without a
		// bounds check.
		GetGridPosition(gridPos_, out posX, out posZ);
		// When the tile is a Collector, the offsets point toward a neighbouring Collector. The
		// later checks overwrite the earlier ones, so a Collector on the negative side wins when
		// both sides match.
		if( _grid[posX][posZ] == TileState.Collector ){
			if( posX < _gridSizeX-1 && _grid[posX+1][posZ] == TileState.Collector ){ offsetX = 1; }
			if( posX > 0 && _grid[posX-1][posZ] == TileState.Collector ){ offsetX = -1; }
			if( posZ < _gridSizeZ-1 && _grid[posX][posZ+1] == TileState.Collector ){ offsetZ = 1; }
			if( posZ > 0 && _grid[posX][posZ-1] == TileState.Collector ){ offsetZ = -1; }
		}
		
		// Shifting by half a tile toward the neighbour makes the rounding below pick the corner
		// between the two tiles. With a tile size of 1, x = 3.5 with a Collector at column 4
		// becomes 4.0, giving corner 4.
		gridPos_.x += 0.5f*TileSize*offsetX;
		gridPos_.z += 0.5f*TileSize*offsetZ;
		Vector3 out_ = GetGridPositionX4(gridPos_, out posX, out posZ);
		posX_ = posX; posZ_ = posZ;
		return out_;
	}
	
	
	
	void Start(){
	}
	
	void UnableTileWithObject(GameObject obj_) {
		int col_, row_;
		// Centres the object on its tile before blocking that tile.
		obj_.transform.position = GetGridPosition(obj_.transform.position, out col_, out row_);
		SetTileState(col_, row_, TileState.Unavailable);
	}

	public void Reset() {
		// Replaces the whole array, so all previous tile states are discarded.
		_grid = new TileArray[_gridSizeX];
		for (int i=0; i<_gridSizeX; i++){
			_grid[i] = new TileArray();
			_grid[i]._tiles = new TileState[_gridSizeZ];
			for (int j=0; j<_gridSizeZ; j++){
				_grid[i][j] = TileState.Unavailable;
			}
		}
	}
}
