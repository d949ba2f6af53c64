/*
 * Builds and manages a hexagonal tile board for a Unity puzzle game. Pooled BoardTile objects are
 * laid out in a grid with alternate rows offset, a mask hides cells outside the playable hex
 * shape, and each cell's six neighbours are resolved from its row parity. The tile list, the Size
 * grid dimensions and the mode field are shared state read by the queries, so one of the Generate
 * methods must run before lookups, placement checks or saving. Query methods scan empty cells and
 * matching neighbours to decide whether one- or two-tile blocks still fit, which numbers can merge
 * and where hints go. Bomb methods seed and tick countdowns on numbered tiles, and BoardSave and
 * SavePrevBoard write the board and current blocks into GameData for resume and undo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using PriveLio.Store;

public class Board : MonoBehaviour
{
	/// <summary>
	/// Invoked at the end of SetBoardPositionAndScale, but only for the non-tutorial layout.
	/// </summary>
	public System.Action onChangeBoard;

	/// <summary>
	/// Parent of every pooled tile; SetBoardPositionAndScale scales and moves it, so tile positions
	/// stay in unscaled local units.
	/// </summary>
	public Transform container;
	public Transform rotateArea;

	/// <summary>
	/// GetTile switches to the tutorial validity mask when this is TUTORIAL; each Generate method
	/// resets it to PLAY.
	/// </summary>
	public PLAY_MODE mode;

	/// <summary>
	/// Chooses the array sizes that BoardSave and SavePrevBoard allocate, so SetGameMode must be
	/// called before saving.
	/// </summary>
	GAME_MODE gameMode;

	float boardWidth;
	float boardHeight;
	
	List<BoardTile> tiles = new List<BoardTile>();

	public List<BoardTile> Tiles
	{
		get
		{
			return tiles;
		}
	}
	
	/// <summary>
	/// Grid dimensions in cells, including masked cells; for the doubled layouts a 5x5 board gives
	/// 9x9.
	/// </summary>
	public Point Size
	{
		get;
		private set;
	}
	
	/// <summary>
	/// The board size that was passed in before doubling; only GenerateEmptyTiles sets it.
	/// </summary>
	public Point BoardSize
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Uniform scale applied to container and rotateArea, recomputed on every layout.
	/// </summary>
	public float boardRatio = 1;
	
	public void SetGameMode(GAME_MODE mode)
	{
		this.gameMode = mode;
	}

	public float BoardWidth
	{
		get
		{
			return boardWidth;
		}
	}	
	
	public float BoardHeight
	{
		get
		{
			return boardHeight;
		}
	}

	/// <summary>
	/// Hex layout: rows are spaced 0.75 tile heights apart so they interlock, and every other row
	/// is pushed right by 0.433. Which rows shift depends on the parity of the configured width.
	/// Example: width 5 (odd), x 2, y 1 gives x = 2 * TILE_WIDTH + 0.433.
	/// </summary>
	private Vector3 CalcTilePosition(Point _boardSize, int x, int y)
	{
		Vector3 _position = Vector3.zero;
		
		_position.y = y * ConstData.TILE_HEIGHT * 0.75f;
		
		// GetNeighbours reads the same width parity (_isOddBoard), so this row choice and its
		// diagonal offsets must change together.
		if (y % 2 == 0)// 짝수
		{
			if (_boardSize.x % 2 == 0)
			{
				_position.x = x * ConstData.TILE_WIDTH + 0.433f;
			}
			else
			{
				_position.x = x * ConstData.TILE_WIDTH;
			}	
		}
		else// 홀수
		{
			if (_boardSize.x % 2 == 0)
			{
				_position.x = x * ConstData.TILE_WIDTH;
			}
			else
			{
				_position.x = x * ConstData.TILE_WIDTH + 0.433f;
			}	
		}
		
		return _position;
	}

	/// <summary>
	/// Rebuilds the board as all-empty inside the hex mask and HIDDEN outside it; tiles come from
	/// the pool, so earlier tiles should be abandoned first.
	/// </summary>
	public void GenerateEmptyTiles(Point _boardSize)
	{
		mode = PLAY_MODE.PLAY;
		
		tiles.Clear();
		
		// The grid is doubled minus one in each direction, e.g. 5 gives 9 columns and 9 rows (81
		// tiles).
		int cols = _boardSize.x * 2 - 1;
		int rows = _boardSize.y * 2 - 1;
		
		BoardSize = _boardSize;
		// Size must be set before the loop because IsValidBlock reads it to decide which cells are
		// masked.
		Size = new Point(cols, rows);
		
		for (int y = 0; y < rows; y++)
		{
			for (int x = 0; x < cols; x++)
			{
				BoardTile _bt = BMPool.GetItem<BoardTile>("BoardTile", container);

				Vector3 _position = CalcTilePosition(_boardSize, x, y);
				
				_bt.transform.localPosition = _position;
				// InitBoardTile runs before SetTile so the type set next is not reset.
				_bt.InitBoardTile();
			
				if (IsValidBlock(x, y))
					_bt.SetTile(Tile.TYPE.EMPTY, false);
				else
					_bt.SetTile(Tile.TYPE.HIDDEN, false);
				
				_bt.PT = new Point(x, y);
				_bt.Index = y * Size.y + x;
				tiles.Add(_bt);
			}
		}
		
		// Neighbours are cached only after the whole list is filled, because GetNeighbours indexes
		// into tiles through GetTile.
		UpdateBoardTileNeighbours();
		
		SetBoardPositionAndScale();
	}
	
	/// <summary>
	/// Tutorial boards use the size as given without doubling, a fixed shift on odd rows, and types
	/// read directly from the plan. BoardSize and the neighbour cache are left untouched.
	/// </summary>
	public void GenerateTilesByTutorial(int[] _plan, Point _boardSize)
	{
		mode = PLAY_MODE.PLAY;
		tiles.Clear();

		int cols = _boardSize.x;
		int rows = _boardSize.y;

		Size = new Point(cols, rows);

		for (int y = 0; y < rows; y++)
		{
			for (int x = 0; x < cols; x++)
			{
				BoardTile _bt = BMPool.GetItem<BoardTile>("BoardTile", container);

				Vector3 _position = Vector3.zero;
				_position.y = y * ConstData.TILE_HEIGHT * 0.75f;

				// Odd rows are always shifted here; GetSameNumberAtDirectionForTutorial uses the
				// matching offsets.
				if (y % 2 == 0)// 짝수
				{
					_position.x = x * ConstData.TILE_WIDTH;
				}
				else// 홀수
				{
					_position.x = x * ConstData.TILE_WIDTH + 0.433f;
				}

				_bt.transform.localPosition = _position;
				_bt.InitBoardTile();

				// Cells that fail the tutorial check keep whatever state InitBoardTile gave them.
				if (IsValidBlockForTutorial(x, y))
					_bt.SetTile((Tile.TYPE)_plan[y * Size.y + x], false);

				_bt.PT = new Point(x, y);

				_bt.Index = y * Size.y + x;

				tiles.Add(_bt);
			}
		}
		
		// Passing true selects the tutorial scale and position branch, which skips onChangeBoard.
		SetBoardPositionAndScale(true);
	}

	/// <summary>
	/// Same layout and mask as GenerateEmptyTiles, but types inside the mask come from the plan,
	/// read at the same index the tile gets. Neither BoardSize nor the neighbour cache is updated.
	/// </summary>
	public void GenerateTilesByTest(int[] _plan, Point _boardSize)
	{
		mode = PLAY_MODE.PLAY;
		
		tiles.Clear();
		
		int cols = _boardSize.x * 2 - 1;
		int rows = _boardSize.y * 2 - 1;
		
		Size = new Point(cols, rows);
		
		for (int y = 0; y < rows; y++)
		{
			for (int x = 0; x < cols; x++)
			{
				BoardTile _bt = BMPool.GetItem<BoardTile>("BoardTile", container);
				
				Vector3 _position = CalcTilePosition(_boardSize, x, y);
				_bt.transform.localPosition = _position;
				
				_bt.InitBoardTile();
				
				if( IsValidBlock(x, y) )
					_bt.SetTile((Tile.TYPE)_plan[y * Size.y + x], false);
				else
					_bt.SetTile(Tile.TYPE.HIDDEN, false);
				
				_bt.PT = new Point(x, y);
				
				_bt.Index = y * Size.y + x;
				
				tiles.Add(_bt);
			}
		}
		
		SetBoardPositionAndScale();
	}
	
	/// <summary>
	/// Returns every tile to the pool and empties the list so later lookups cannot reach pooled
	/// objects.
	/// </summary>
	public void AbandonAllTiles()
	{
		for( int i = 0; i < tiles.Count; ++i )
		{
			BMPool.Abandon(tiles[i].gameObject);
		}
		
		tiles.Clear();
	}
	
	/// <summary>
	/// Returns null for an out-of-range index and for HIDDEN tiles, so callers see only playable
	/// cells.
	/// </summary>
	public BoardTile GetTileByIndex(int _index)
	{
		if (_index < 0 || _index >= Size.x * Size.y)
			return null;
		
		if (tiles[_index].Type == Tile.TYPE.HIDDEN)
			return null;
		
		return tiles[_index];
	}
	
	/// <summary>
	/// Returns null outside the grid or for a masked cell. The mask depends on mode: the tutorial
	/// check in TUTORIAL mode, otherwise the hex shape from IsValidBlock.
	/// </summary>
	public BoardTile GetTile(int x, int y)
	{
		if (x < 0 || y < 0 || x >= Size.x || y >= Size.y)
			return null;
		
		if(mode == PLAY_MODE.TUTORIAL)
		{
			if( !IsValidBlockForTutorial(x,y) )
				return null;
			
			return tiles[y * Size.y + x];
		}
		
		if( !IsValidBlock(x, y) )
			return null;
		
		return tiles[y * Size.y + x];
	}
	
	/// <summary>
	/// 배치된 타일들 반환.
	/// </summary>
	/// <returns>The placed tile.</returns>
	public List<BoardTile> GetPlacedTile()
	{
		// Collects numbered tiles (neither EMPTY nor HIDDEN) in list order.
		List<BoardTile> list = new List<BoardTile>();
		
		for( int i = 0; i < tiles.Count; ++i )
		{
			if( tiles[i].Type != Tile.TYPE.EMPTY && tiles[i].Type != Tile.TYPE.HIDDEN )
			{
				list.Add(tiles[i]);
			}
		}
		return list;
	}
	
	/// <summary>
	/// 병합될 수 있는 번호 반환.
	/// </summary>
	/// <returns>The available merge numbers.</returns>
	public List<Tile.TYPE> GetAvailableMergeNumbers()
	{
		// Returns an empty list when the board has no EMPTY cell.
		List<Tile.TYPE> types = new List<Tile.TYPE>();

		//EMPTY만 찾기
		List<BoardTile> emptyBoardTiles = new List<BoardTile>();
		
		for (int i = 0; i < tiles.Count; i++)
		{
			if (tiles[i].Type == Tile.TYPE.EMPTY)
				emptyBoardTiles.Add(tiles[i]);
		}
		
		if (emptyBoardTiles.Count <= 0)
			return types;

		//블록의 주위 인접 타일 찾는다
		List<BoardTile> tempNeighbours = new List<BoardTile>();
		
		BoardTile nbt;
		
		// Gathers each distinct numbered tile that touches at least one empty cell; the Contains
		// check keeps a tile from being added twice.
		for (int i = 0; i < emptyBoardTiles.Count; i++)
		{
			for (int j = 0; j < 6; j++)
			{
				nbt = GetNeighbours(emptyBoardTiles[i], (ConstData.DIR)j);
				
				if (nbt != null && nbt.Type != Tile.TYPE.HIDDEN && nbt.Type != Tile.TYPE.EMPTY && !tempNeighbours.Contains(nbt))
					tempNeighbours.Add(nbt);
			}
		}
		
		// Every pair with equal types adds that type once, so duplicates are possible. Example:
		// three bordering tiles of the same type form three pairs and add that type three times.
		for (int i = 0; i < tempNeighbours.Count; i++)
		{
			for (int j = i + 1; j < tempNeighbours.Count; j++)
			{
				if (tempNeighbours[i].Type == tempNeighbours[j].Type)
				{
					types.Add(tempNeighbours[i].Type);
				}
			}
		}
		
		if (types.Count > 0)
			return types;

		// Fallback when no two border tiles match: a border tile next to a same-typed tile in any
		// direction contributes that type.
		for (int i = 0; i < tempNeighbours.Count; i++)
		{
			for (int j = 0; j < 6; j++)
			{
				nbt = GetSameNumberAtDirection(tempNeighbours[i], (ConstData.DIR)j);

				if (nbt != null)
				{
					types.Add(nbt.Type);
				}
			}
		}
		
		return types;
	}
	
	/// <summary>
	/// Counts EMPTY cells; HIDDEN cells are not counted.
	/// </summary>
	public int GetEmptyBlockTileCount()
	{
		int blockTileCount = 0;
		
		for (int i = 0; i < tiles.Count; i++)
		{
			if (tiles[i].Type == Tile.TYPE.EMPTY)
				blockTileCount++;
		}
		
		return blockTileCount;
	}
	
	/// <summary>
	/// Returns 0 when there is no empty cell, 1 when empty cells exist but none touch another, and
	/// 2 when two empty cells are adjacent. Called on an EMPTY tile, GetSameNumberAtDirection
	/// returns only an EMPTY neighbour.
	/// </summary>
	public int GetPlaceableBlockTileCount()
	{
		int value = 0;
		List<BoardTile> _emptyBoardTiles = new List<BoardTile>();
		
		for (int i = 0; i < tiles.Count; i++)
		{
			if (tiles[i].Type == Tile.TYPE.EMPTY)
				_emptyBoardTiles.Add(tiles[i]);
		}

		if (_emptyBoardTiles.Count > 0)
			value = 1;

		for (int i = 0; i < _emptyBoardTiles.Count; i++)
		{
			for (int j = 0; j < 6; j++)
			{
				BoardTile nbt = GetSameNumberAtDirection(_emptyBoardTiles[i], (ConstData.DIR)j);
				
				if (nbt != null)
				{
					value = 2;
					// The break only leaves the direction loop; the check below also stops the
					// outer loop.
					break;
				}
			}
			
			if (value == 2)
			{
				break;
			}
		}
		return value;
	}
	
	/// <summary>
	/// 블록3 게임모드인경우 가능성 체크
	/// </summary>
	public bool CanPlaceableBlockTileForBlock3Mode(List<Block> blocks)
	{
		// Rotations that fit some pair of adjacent empty cells.
		int[] availableRotations = GetAvailableRotateFor2Tiles();
		int currentPlaceEmptyTileCount = GetEmptyBlockTileCount();
		
		for (int i = 0; i < blocks.Count; i++)
		{
			// This loop body runs only when at least one rotation fits. A block then passes if its
			// rotation is in the set or if it has fewer than two tiles.
			for (int j = 0; j < availableRotations.Length; j++)
			{
				if (blocks[i].GetRotation == availableRotations[j])
				{
					return true;
				}
				else
				{
					if (blocks[i].Tiles.Count < 2)
					{
						return true;
					}
				}
			}
		}
		
		// 회전불가이고, 아직 타일을 놓을곳이 남아있는경우 - 놓을수 있다.
		if (availableRotations.Length <= 0 && currentPlaceEmptyTileCount > 0)
		{
			for (int i = 0; i < blocks.Count; i++)
			{
				if (blocks[i].Tiles.Count < 2)
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// 블록 타일을 놓을수 있느냐? 체크하는 부분 - 현재 블록타일여부, 회전 가능여부
	/// </summary>
	public bool CanPlaceableBlockTileForBombRotationMode(List<Block> blocks)
	{
		// Both counts are computed up front and used by the two checks below.
		int[] availableRotations = GetAvailableRotateFor2Tiles();
		int currentPlaceEmptyTileCount = GetEmptyBlockTileCount();
		
		if (currentPlaceEmptyTileCount > 0)
		{
			//놓을 타일이 남았나?
			for (int i = 0; i < blocks.Count; i++)
			{
				if (blocks[i].Tiles.Count < 2)
				{
					// 놓을 블록 있다. - 참
					return true;
				}
			}
		}
		
		// With empty cells but no adjacent empty pair, any block of two or more tiles makes the
		// result false.
		if (availableRotations.Length <= 0 && currentPlaceEmptyTileCount > 0)
		{
			for (int i = 0; i < blocks.Count; i++)
			{
				if (blocks[i].Tiles.Count >= 2)
				{
					// 놓을 블록 없다. - 거짓
					return false;
				}
			}
		}
		
		// 회전이가능 또는 놓을 타일이 남아있지않다 - 참
		return true;
	}
	
	/// <summary>
	/// 비어있는 타일 중에 2개가 인접해 있으며 값이 없는 2개 타일을 반환(hint) - 블록3에서사용
	/// </summary>
	public BoardTile[] Get2Tiles()
	{
		// Returns the first EMPTY tile that has an EMPTY neighbour in a direction other than R or
		// L, followed by that neighbour. The result has either 2 entries or none.
		List<BoardTile> twoTiles = new List<BoardTile>();
		BoardTile _neighbourTile = null;
		
		for (int i = 0; i < tiles.Count; i++)
		{
			if (tiles[i].Type != Tile.TYPE.EMPTY)
				continue;
			
			for (int j = 0; j < 6; j++)
			{
				if (j == (int)ConstData.DIR.R || j == (int)ConstData.DIR.L)
					continue;
				
				_neighbourTile = GetNeighbours(tiles[i], (ConstData.DIR)j);

				if (_neighbourTile != null && _neighbourTile.Type == Tile.TYPE.EMPTY)
				{
					twoTiles.Add(tiles[i]);
					twoTiles.Add(_neighbourTile);

					// The list starts empty and grows by two, so this is true at the first match.
					if (twoTiles.Count == 2)
					{
						return twoTiles.ToArray();
					}
				}
			}
		}
		
		return twoTiles.ToArray();
	}
	
	/// <summary>
	/// 비어있는 타일 중에 2개가 인접해 있으며 값이 없는 2개 타일의 가능한 회전값 반환(hint) - 블록3에서사용
	/// </summary>
	public int[] GetAvailableRotateFor2Tiles()
	{
		// First pass: collect each direction index from 0 to 5 in which some empty cell has an
		// empty neighbour, stopping once all six are found.
		List<int> rotations = new List<int>();
		BoardTile _neighbourTile = null;
		
		for (int i = 0; i < tiles.Count; i++)
		{
			if (tiles[i].Type != Tile.TYPE.EMPTY)
				continue;
			
			for (int j = 0; j < 6; j++)
			{
				//가능한 회전 구하기
				if (rotations.Contains(j))
					continue;
				
				_neighbourTile = GetNeighbours(tiles[i], (ConstData.DIR)j);
				
				if (_neighbourTile != null && _neighbourTile.Type == Tile.TYPE.EMPTY)
				{
					rotations.Add(j);//가능한 회전 리스트
				}
				
				if (rotations.Count >= 6)
				{
					break;
				}
			}
			
			if (rotations.Count >= 6)
			{
				break;
			}
		}
		
		List<int> realRotations = new List<int>();
		
		//배치가능타일/타일방향으로 가능한 회전 구하기
		for (int i = 0; i < rotations.Count; i++)
		{
			if (rotations[i] == 0)
			{
				if (!realRotations.Contains(2))
					realRotations.Add(2);
				
				if (!realRotations.Contains(5))
					realRotations.Add(5);
			}
			else if (rotations[i] == 1)
			{
				if (!realRotations.Contains(0))
					realRotations.Add(0);
				
				if (!realRotations.Contains(3))
					realRotations.Add(3);
			}
			else if (rotations[i] == 2)
			{
				if (!realRotations.Contains(1))
					realRotations.Add(1);
				
				if (!realRotations.Contains(4))
					realRotations.Add(4);
			}
			else if (rotations[i] == 3)
			{
				if (!realRotations.Contains(2))
					realRotations.Add(2);
				
				if (!realRotations.Contains(5))
					realRotations.Add(5);
			}
			else if (rotations[i] == 4)
			{
				if (!realRotations.Contains(0))
					realRotations.Add(0);
				
				if (!realRotations.Contains(3))
					realRotations.Add(3);
			}
			else if (rotations[i] == 5)
			{
				if (!realRotations.Contains(1))
					realRotations.Add(1);
				
				if (!realRotations.Contains(4))
					realRotations.Add(4);
			}
		}
		
		return realRotations.ToArray();
	}
	
	/// <summary>
	/// Returns the neighbour only when it has the same Type as _bt; otherwise returns null.
	/// </summary>
	public BoardTile GetSameNumberAtDirection(BoardTile _bt, ConstData.DIR _dir)
	{
		BoardTile nbt = GetNeighbours(_bt, _dir);
		
		if (nbt != null && nbt.Type != _bt.Type)
			return null;
		
		return nbt;
	}
	
	/// <summary>
	/// Finds a diagonal neighbour from the row parity and the width parity: in a row shifted right,
	/// the upper and lower right neighbours sit at x+1, otherwise at the same x. Rows above have
	/// y+1. GetTile supplies null for edges and masked cells, and any direction not in the switch
	/// also gives null.
	/// </summary>
	public BoardTile GetNeighbours(BoardTile _bt, ConstData.DIR _dir)
	{
		BoardTile _nbt = null;
		
		int _boardCols = Size.x / 2 + 1;
		// Size.x = 2*cols-1, so this recovers the configured column count: Size.x 9 gives 9/2+1 =
		// 5, which is odd, so _isOddBoard is true. The flag follows the row offsets chosen in
		// CalcTilePosition.
		bool _isOddBoard = _boardCols % 2 != 0;
		
		switch (_dir)
		{
			case ConstData.DIR.RU:
				
				// On an odd board even rows are unshifted, so the row above lies half a tile to
				// the right and RU is the same x.
				if (_bt.PT.y % 2 == 0)
				{
					if (_isOddBoard)
						_nbt = GetTile(_bt.PT.x + 0, _bt.PT.y + 1);
					else
						_nbt = GetTile(_bt.PT.x + 1, _bt.PT.y + 1);
				}
				else
				{
					if (_isOddBoard)
						_nbt = GetTile(_bt.PT.x + 1, _bt.PT.y + 1);
					else
						_nbt = GetTile(_bt.PT.x + 0, _bt.PT.y + 1);
				}
				
				break;
				
			case ConstData.DIR.R:
				
				_nbt = GetTile(_bt.PT.x + 1, _bt.PT.y + 0);
				
				break;
				
			case ConstData.DIR.RD:
				
				if (_bt.PT.y % 2 == 0)
				{
					if (_isOddBoard)
						_nbt = GetTile(_bt.PT.x + 0, _bt.PT.y - 1);
					else
						_nbt = GetTile(_bt.PT.x + 1, _bt.PT.y - 1);
				}
				else
				{
					if (_isOddBoard)
						_nbt = GetTile(_bt.PT.x + 1, _bt.PT.y - 1);
					else
						_nbt = GetTile(_bt.PT.x + 0, _bt.PT.y - 1);
				}
				
				break;
				
			case ConstData.DIR.LD:
				
				if (_bt.PT.y % 2 == 0)
				{
					if (_isOddBoard)
						_nbt = GetTile(_bt.PT.x - 1, _bt.PT.y - 1);
					else
						_nbt = GetTile(_bt.PT.x + 0, _bt.PT.y - 1);
				}
				else
				{
					if (_isOddBoard)
						_nbt = GetTile(_bt.PT.x + 0, _bt.PT.y - 1);
					else
						_nbt = GetTile(_bt.PT.x - 1, _bt.PT.y - 1);
				}
				break;
				
				
			case ConstData.DIR.L:
				
				_nbt = GetTile(_bt.PT.x - 1, _bt.PT.y + 0);
				
				break;
				
			case ConstData.DIR.LU:
				
				if (_bt.PT.y % 2 == 0)
				{
					if (_isOddBoard)
						_nbt = GetTile(_bt.PT.x - 1, _bt.PT.y + 1);
					else
						_nbt = GetTile(_bt.PT.x + 0, _bt.PT.y + 1);
				}
				else
				{
					if (_isOddBoard)
						_nbt = GetTile(_bt.PT.x + 0, _bt.PT.y + 1);
					else
						_nbt = GetTile(_bt.PT.x - 1, _bt.PT.y + 1);
				}
				break;
		}
		return _nbt;
	}
	
	/// <summary>
	/// Stores all six neighbours in each tile, including null ones, so the tile's cached links
	/// match the current grid.
	/// </summary>
	void UpdateBoardTileNeighbours()
	{
		for (int i = 0; i < tiles.Count; i++)
		{
			for (int j = 0; j < 6; j++)
			{
				BoardTile nbt = GetNeighbours(tiles[i], (ConstData.DIR)j);
				tiles[i].UpdateNeighbours((ConstData.DIR)j, nbt);
			}
		}
	}
	
	/// <summary>
	/// 특정 방향의 타일이 null 인지? 바로 체크하라(튜토리얼 체크방향을 분명히하라: )
	/// </summary>
	public BoardTile GetSameNumberAtDirectionForTutorial(BoardTile _bt, ConstData.DIR _dir)
	{
		BoardTile nbt = null;
		
		switch (_dir)
		{
			case ConstData.DIR.RU:
				
				if (_bt.PT.y % 2 == 0)
					nbt = GetTile(_bt.PT.x + 0, _bt.PT.y + 1);
				else
					nbt = GetTile(_bt.PT.x + 1, _bt.PT.y + 1);
				
				break;
				
			case ConstData.DIR.R:
				
				nbt = GetTile(_bt.PT.x + 1, _bt.PT.y + 0);
				
				break;
				
			case ConstData.DIR.RD:
				
				if (_bt.PT.y % 2 == 0)
					nbt = GetTile(_bt.PT.x + 0, _bt.PT.y - 1);
				else
					nbt = GetTile(_bt.PT.x + 1, _bt.PT.y - 1);
				
				break;
				
			case ConstData.DIR.LD:
				
				if (_bt.PT.y % 2 == 0)
					nbt = GetTile(_bt.PT.x - 1, _bt.PT.y - 1);
				else
					nbt = GetTile(_bt.PT.x + 0, _bt.PT.y - 1);
				
				break;

			case ConstData.DIR.L:
				
				nbt = GetTile(_bt.PT.x - 1, _bt.PT.y + 0);
				
				break;
				
			case ConstData.DIR.LU:
				
				if (_bt.PT.y % 2 == 0)
					nbt = GetTile(_bt.PT.x - 1, _bt.PT.y + 1);
				else
					nbt = GetTile(_bt.PT.x + 0, _bt.PT.y + 1);
				
				break;
		}
		
		if (nbt != null && nbt.Type != _bt.Type)
			return null;
		
		return nbt;
	}
	
	public void HideAllShadows()
	{
		for (int i = 0; i < tiles.Count; i++)
		{
			tiles[i].HideShadow();
		}
	}
	
	/// <summary>
	/// Returns the first tile in list order whose world XY centre lies within 0.8 units of pos; z
	/// is ignored, and null is returned when none is close enough.
	/// </summary>
	public BoardTile GetTileByPos(Vector3 pos)
	{
		BoardTile selTile = null;
		for (int i = 0; i < tiles.Count; i++)
		{
			Vector3 touchPos = new Vector3(pos.x, pos.y, 0);
			Vector3 tilePos = new Vector3(tiles[i].transform.position.x, tiles[i].transform.position.y, 0);
			float distance = Vector3.Distance(touchPos, tilePos);
			if (distance <= 0.8f)
			{
				return selTile = tiles[i];
			}
		}
		return selTile;
	}
	
	/// <summary>
	/// Masks the grid corners into a hexagon. distance is how many rows a row lies from the middle
	/// row; near rows lose edge columns. Example: Size.y 9 gives middle row 4, so row 0 has
	/// distance 4 and loses columns 0, 1, Size.x-2 and Size.x-1. Only distances 1 to 4 remove
	/// cells.
	/// </summary>
	public bool IsValidBlock(int x, int y)
	{
		bool valid = true;
		
		int middleIndexY = Size.y / 2;
		int distance = 0;
		
		if (y < middleIndexY)
			distance = middleIndexY - (y % middleIndexY);
		
		else if (y > middleIndexY)
			distance = y - middleIndexY;
		
		if (y != middleIndexY)
		{
			if (distance == 4)
			{
				if (x == 0 || x == 1 || x == Size.x - 1 || x == Size.x - 2)
					valid = false;
			}
			else if (distance == 3)
			{
				if (x == 0 || x == Size.x - 1 || x == Size.x - 2)
					valid = false;
			}
			else if (distance == 2)
			{
				if (x == 0 || x == Size.x - 1)
					valid = false;
			}
			else if (distance == 1)
			{
				if (x == Size.x - 1)
					valid = false;
			}
		}
		return valid;
	}
	
	/// <summary>
	/// Together with GetTile's bounds check, every in-range cell passes this check.
	/// </summary>
	public bool IsValidBlockForTutorial(int x, int y)
	{
		bool valid = true;
		
		if (x > Size.x || y > Size.y)
			valid = false;
		
		return valid;
	}

	/// <summary>
	/// Board height counts each extra row at 0.75 because rows overlap, plus one full tile: 9 rows
	/// give 0.75 * 8 + 1 = 7.
	/// </summary>
	public void SetBoardPositionAndScale(bool isTutorial = false)
	{
		boardWidth = ConstData.TILE_WIDTH * Size.x;
		boardHeight = 0.75f * (Size.y - 1) + 1;

		float bannerHeight = CommonFunc.GetBannerHeightInWorld(0);

		if (!isTutorial)
			boardRatio = CommonFunc.GetBoardRatio(boardWidth, boardHeight, bannerHeight);
		else
			boardRatio = CommonFunc.GetBoardRatioForTutorial(boardWidth, boardHeight, bannerHeight, Size.x);

		// The ratio also scales container and rotateArea, which is why each offset below is
		// multiplied by boardRatio.
		container.localScale = Vector3.one * boardRatio;

		if (rotateArea != null)
			rotateArea.localScale = Vector3.one * boardRatio;

		float rotateAnchorHeight = 2.6f;
		float rotateOffsetY = -0.2f;
		
		if (isTutorial)
		{
			if (!UncleBill.IsRich)
			{
				// The x offset moves the first column left by half the grid width so the board is
				// centred horizontally on its parent.
				container.localPosition = new Vector3( -(Size.x -1) * ConstData.TILE_WIDTH / 2 * boardRatio, -(Size.x - (rotateAnchorHeight * 1.2f)) * 1f/2 * boardRatio, 0 );
				if (rotateArea != null)
					rotateArea.localPosition = new Vector3( 0, -5.2f, 0 );
			}
			else
			{
				// Same placement as the other tutorial branch, moved down by the banner height.
				container.localPosition = new Vector3( -(Size.x -1) * ConstData.TILE_WIDTH / 2 * boardRatio, -(Size.x - (rotateAnchorHeight * 1.2f)) * 1f/2 * boardRatio - bannerHeight, 0 );
				if (rotateArea != null)
					rotateArea.localPosition = new Vector3( 0, -5.2f, 0 );
			}
		}
		else
		{
			container.localPosition = new Vector3( -(Size.x -1) * ConstData.TILE_WIDTH / 2 * boardRatio, -(Size.x - rotateAnchorHeight) * 1f/2 * boardRatio, 0 );
			if (rotateArea != null)
				rotateArea.localPosition = new Vector3( 0, -(Size.x - rotateOffsetY) * 1f/2 * boardRatio, 0 );

			if(onChangeBoard != null)
				onChangeBoard();
		}
	}

	/// <summary>
	/// Writes the live board and current blocks into GameData.saveData and persists them. Masked or
	/// out-of-grid cells are stored as -1. Each block's GetId must be below the slot count (1 in
	/// NORMAL, 3 otherwise).
	/// </summary>
	public void BoardSave(List<Block> bList, Tile.TYPE maxType, int currentScore, int useOfWastebasket, int useOfUndo, int useOfHammer, DIFFICULTY currentDifficulty, int rotationCount)
	{
		// A mode outside these three allocates nothing, so the loops below write into whatever
		// arrays are already present.
		if (gameMode == GAME_MODE.NORMAL)
		{
			// The board is saved in Size.x * Size.y cells; NORMAL keeps 1 block, the others 3.
			GameData.saveData.savedBoard = new int[Size.x * Size.y];//배열에 값 저장
			GameData.saveData.currentBlock = new int[2 * 1];
			GameData.saveData.currentBlockRot = new int[1 * 1];
			GameData.saveData.currentBlockId = new int[1 * 1];
		}
		else if (gameMode == GAME_MODE.BLOCK3)
		{
			GameData.saveData.savedBoard = new int[Size.x * Size.y];//배열에 값 저장
			GameData.saveData.currentBlock = new int[2 * 3];
			GameData.saveData.currentBlockRot = new int[1 * 3];
			GameData.saveData.currentBlockId = new int[1 * 3];
		}
		else if (gameMode == GAME_MODE.BOMB)
		{
			GameData.saveData.savedBoard = new int[Size.x * Size.y];//배열에 값 저장
			GameData.saveData.currentBlock = new int[2 * 3];
			GameData.saveData.currentBlockRot = new int[1 * 3];
			GameData.saveData.currentBlockId = new int[1 * 3];
			GameData.saveData.currentBlockBomb = new int[Size.x * Size.y];
		}
		
		//보드 저장
		int index = 0;
		for (int i = 0; i < Size.y; i++)
		{
			for (int j = 0; j < Size.x; j++)
			{
				BoardTile bt = GetTile(j, i);

				index = i * Size.y + j;

				if (bt != null)
					GameData.saveData.savedBoard[index] = (int)bt.Type;
				else
					GameData.saveData.savedBoard[index] = -1;
			}
		}
		
		if (gameMode == GAME_MODE.BOMB)
		{
			// Countdowns are stored by position in the tile list, which has one entry for each
			// grid cell.
			for (int i =0; i < tiles.Count; i++)
			{
				GameData.saveData.currentBlockBomb[i] = tiles[i].BombCountDown;
			}
		}
		
		//현재 블록 설정
		for (int i = 0; i < GameData.saveData.currentBlockId.Length; i++)
		{
			GameData.saveData.currentBlockId[i] = i;
		}
		
		int blockTileIndex = 0;
		for (int i = 0; i < bList.Count; i++)
		{
			for (int j = 0; j < 2; j++)
			{
				// Each block owns two consecutive slots; a missing second tile is stored as 0.
				blockTileIndex = bList[i].GetId * 2 + j;
				if (bList[i].Tiles.Count > j)
					GameData.saveData.currentBlock[blockTileIndex] = (int)bList[i].Tiles[j].Type;
				else
					GameData.saveData.currentBlock[blockTileIndex] = 0;
			}
			
			GameData.saveData.currentBlockRot[bList[i].GetId] = bList[i].GetRotation;
			GameData.saveData.currentBlockId[bList[i].GetId] = bList[i].GetId;
		}
		
		//기타 값들 저장
		GameData.saveData.maxUseNumber = (int)maxType;
		GameData.saveData.currentScore = currentScore;
		GameData.saveData.currentDifficulty = (int)currentDifficulty;
		GameData.saveData.currentUseWastebasketCount = useOfWastebasket;
		GameData.saveData.currentUseUndoCount = useOfUndo;
		GameData.saveData.currentUseHammerCount = useOfHammer;
		GameData.saveData.rotationCount = rotationCount;
		
		GameData.SaveBlock();
	}
	
	/// <summary>
	/// Builds the undo snapshot from the mode's last saved board in GameData rather than from the
	/// live tiles, so it captures the state of the previous BoardSave. Clones keep later saves from
	/// changing it.
	/// </summary>
	public void SavePrevBoard(List<Block> bList)
	{
		if (gameMode == GAME_MODE.NORMAL)
		{
			GameData.saveData.prevBoard = new int[5 * 5];
			GameData.saveData.prevBlock = new int[2 * 1];
			GameData.saveData.prevBlockRot = new int[1 * 1];
			GameData.saveData.prevBlockId = new int[1 * 1];
		}
		else if (gameMode == GAME_MODE.BLOCK3)
		{
			GameData.saveData.prevBoard = new int[7 * 7];
			GameData.saveData.prevBlock = new int[2 * 3];
			GameData.saveData.prevBlockRot = new int[1 * 3];
			GameData.saveData.prevBlockId = new int[1 * 3];
		}
		else if (gameMode == GAME_MODE.BOMB)
		{
			GameData.saveData.prevBoard = new int[7 * 7];
			GameData.saveData.prevBlock = new int[2 * 3];
			GameData.saveData.prevBlockRot = new int[1 * 3];
			GameData.saveData.prevBlockId = new int[1 * 3];
			GameData.saveData.prevBlockBomb = new int[7 * 7];
		}
		
		//보드 저장
		if (gameMode == GAME_MODE.NORMAL)
		{
			// If no board was saved yet, the zero-filled array allocated above remains.
			if (GameData.BlockNormalMode.savedBoard != null)
				GameData.saveData.prevBoard = (int[])GameData.BlockNormalMode.savedBoard.Clone();//배열에 값 저장
		}
		else if (gameMode == GAME_MODE.BLOCK3)
		{
			if (GameData.Block3Mode.savedBoard != null)
				GameData.saveData.prevBoard = (int[])GameData.Block3Mode.savedBoard.Clone();//배열에 값 저장
		}
		else if (gameMode == GAME_MODE.BOMB)
		{
			if (GameData.BlockBombMode.savedBoard != null)
				GameData.saveData.prevBoard = (int[])GameData.BlockBombMode.savedBoard.Clone();//배열에 값 저장
			
			if (GameData.BlockBombMode.currentBlockBomb != null)
				GameData.saveData.prevBlockBomb = (int[])GameData.BlockBombMode.currentBlockBomb.Clone();//배열에 값 저장
		}
		
		//현재 블록 설정
		for (int i = 0; i < GameData.saveData.prevBlock.Length; i++)
		{
			GameData.saveData.prevBlock[i] = 0;
		}
		
		for (int i = 0; i < GameData.saveData.prevBlockRot.Length; i++)
		{
			GameData.saveData.prevBlockRot[i] = 0;
		}
		
		for (int i = 0; i < GameData.saveData.prevBlockId.Length; i++)
		{
			GameData.saveData.prevBlockId[i] = i;
		}
		
		int blockTileIndex = 0;
		for (int i = 0; i < bList.Count; i++)
		{
			for (int j = 0; j < 2; j++)
			{
				blockTileIndex = bList[i].GetId * 2 + j;
				
				if (bList[i].Tiles.Count >	j)
					GameData.saveData.prevBlock[blockTileIndex] = (int)bList[i].Tiles[j].Type;
				else
					GameData.saveData.prevBlock[blockTileIndex] = 0;
			}
			
			GameData.saveData.prevBlockRot[bList[i].GetId] = bList[i].GetRotation;
			GameData.saveData.prevBlockId[bList[i].GetId] = bList[i].GetId;
		}
		
		// The undo score is the score stored by the last save, matching the board copied above.
		if (gameMode == GAME_MODE.NORMAL)
		{
			GameData.saveData.scoreForUndo = GameData.BlockNormalMode.currentScore;
		}
		else if (gameMode == GAME_MODE.BLOCK3)
		{
			GameData.saveData.scoreForUndo = GameData.Block3Mode.currentScore;
		}
		else if (gameMode == GAME_MODE.BOMB)
		{
			GameData.saveData.scoreForUndo = GameData.BlockBombMode.currentScore;
		}
		
		GameData.SaveBlock();
	}

	/// <summary>
	/// Returns a percentage: tiles with an active image out of tiles whose type is EMPTY or ordered
	/// after it in the enum. Example: 20 shown out of 61 gives about 32.8.
	/// </summary>
	public float GetBoardFillRate()
	{
		float fillRate = 0;

		int placeableCount = 0;
		int placeCount = 0;

		for (int i = 0; i < tiles.Count; i++)
		{
			if (tiles[i].Type >= Tile.TYPE.EMPTY)
				placeableCount++;

			if (tiles[i].tileImg.gameObject.activeSelf == true)
				placeCount++;
		}

		fillRate = (float)placeCount / placeableCount * 100;

		return fillRate;
	}

	/// <summary>
	/// Toggles blinking on every visible tile that cannot take a block, skipping bt when it is
	/// given.
	/// </summary>
	public void BlinkBoard(bool active, BoardTile bt = null)
	{
		for (int i = 0; i < tiles.Count; i++)
		{
			if (bt != null && tiles[i] == bt)
				continue;

			if (tiles[i].Type != Tile.TYPE.HIDDEN && tiles[i].CanPlaceBlock == false)
				tiles[i].BlinkBlock(active);
		}
	}

	/// <summary>
	/// Puts a bomb on a random numbered tile that is not of type S and has no bomb yet; nothing
	/// happens when no such tile exists.
	/// </summary>
	public void CreateBomb(int bombCountdown)
	{
		int index = 0;
		bool created = false;

		if (GetPlacedTile().Count <= 0)
			return;

		// This scan makes sure a candidate exists, so the random retry loop below has a tile it
		// can eventually pick; without it the loop would never end.
		bool hasCandidate = false;
		for (int i = 0; i < tiles.Count; i++)
		{
			if (tiles[i].Type != Tile.TYPE.HIDDEN && tiles[i].Type != Tile.TYPE.EMPTY &&
				tiles[i].Type != Tile.TYPE.S && tiles[i].IsHaveBomb == false)
			{
				hasCandidate = true;
				break;
			}
		}

		if (!hasCandidate)
			return;

		while (!created)
		{
			// Drawing random indices until one fits gives each eligible tile the same chance.
			index = UnityEngine.Random.Range(0, tiles.Count);
			if (tiles[index].Type != Tile.TYPE.HIDDEN && tiles[index].Type != Tile.TYPE.EMPTY &&
				tiles[index].Type != Tile.TYPE.S && tiles[index].IsHaveBomb == false)
			{
				created = true;
			}
		}

		tiles[index].SetBomb(bombCountdown, true);
	}

	/// <summary>
	/// Advances the countdown on every tile; a tile decides on its own whether it holds a bomb.
	/// </summary>
	public void UpdateBomb()
	{
		for (int i = 0; i < tiles.Count; i++)
			tiles[i].UpdateBombCountDown();
	}

	public bool IsExplosionBomb()
	{
		for (int i = 0; i < tiles.Count; i++)
		{
			if (tiles[i].IsExplosionBomb())
				return true;
		}

		return false;
	}

	/// <summary>
	/// Returns the first exploding tile in list order, or null when none is found.
	/// </summary>
	public BoardTile GetExplosionTile()
	{
		for (int i = 0; i < tiles.Count; i++)
		{
			if (tiles[i].IsExplosionBomb())
				return tiles[i];
		}

		return null;
	}
	
	public bool CanShowTapTutorial()
	{
		// The set holds rotation values, which are compared here with the integer value of DIR.RU.
		int[] availableRotations = GetAvailableRotateFor2Tiles();
		int index = Array.IndexOf(availableRotations, (int)ConstData.DIR.RU);
		
		// 튜토리얼 타일 학습이 진행되는 상황
		if (GetEmptyBlockTileCount() <= 9 && index == -1)
			return true;
		
		return false;
	}
}
