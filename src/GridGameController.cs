/*
 * Runs a letter-grid puzzle: it builds a rows by columns grid of GridNote tiles, places a player
 * and an end marker outside opposite edges, and generates a required letter sequence as a random
 * walk over adjacent tiles. Two input paths share this state. Typed keys go through ProcessInput,
 * FindMovableSpot, MoveTo and CheckCompletion to walk the player across. Mouse drags over tiles go
 * through AddToSequence and VerifySequence to spell RequiredSequence one adjacent tile at a time,
 * gated on the music time by _beatTime and _hitThisBeat. Finishing either path calls Begin, which
 * regenerates the grid, player, end point and sequence.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class GridGameController : MonoBehaviour
{
    /// <summary>
    /// Row and column of the last accepted mouse-selected tile; both -1 means nothing is selected
    /// yet, so the next click may be anywhere.
    /// </summary>
    private int _previousClickRow = -1;
    private int _previousClickCol = -1;

    public enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }

    /// <summary>
    /// Built by GenerateClickSequence; CurrentSequence holds the letters dragged so far and must
    /// stay a prefix of it.
    /// </summary>
    public string RequiredSequence { get; set; }

    public string CurrentSequence { get; set; }

    public bool CanMove { get; set; }

    [SerializeField] private GameObject _originObject;
    [SerializeField] private GameObject _gridItemPrefab;
    [SerializeField] private GameObject _playerPrefab;
    [SerializeField] private GameObject _endIndicatorPrefab;
    [SerializeField] private InstrumentPlayer _instrumentPlayer;
    [SerializeField] private AudioSource _bgmSource;

    [SerializeField] private int _rows = 4;
    [SerializeField] private int _columns = 4;
    [SerializeField] private float _separation = 2f;
    [SerializeField] private string _possibleKeys;
    [SerializeField] private GridGameCanvas _gridCanvas;
    private float _beatTime = 1.4f;
    private GameObject _player;
    private GameObject _endIndicator;
    /// <summary>
    /// Indexed [row, column]; row 0 is the top row and column 0 the leftmost, matching the layout
    /// in GenerateGrid.
    /// </summary>
    private GridNote[,] _gridItems;
    /// <summary>
    /// The player coordinates may lie one step outside the grid (-1, _rows or _columns) while the
    /// player waits at its spawn edge.
    /// </summary>
    private int _playerRow;
    private int _playerCol;
    /// <summary>
    /// The end coordinates always lie one step outside the grid, on the edge opposite the player's
    /// spawn.
    /// </summary>
    private int _endRow;
    private int _endCol;
    /// <summary>
    /// Set after an accepted mouse selection so only one tile counts per beat; Update clears it
    /// whenever the music time is below _beatTime.
    /// </summary>
    private bool _hitThisBeat;

    public bool IsHoldingMouse { get; set; }

    private void Start()
    {
        Begin();
    }

    public void Begin()
    {
        // GenerateGrid returns false when some tile has no allowed letter, so new random grids are
        // built until every tile gets one.
        while(!GenerateGrid(false))
        {
        }

        // Order matters: InitPlayer reads _gridItems, InitEndPoint uses the player coordinates it
        // sets, and GenerateClickSequence reads the tile letters.
        InitPlayer();
        InitEndPoint();
        GenerateClickSequence(Random.Range(3, 6));
        CanMove = true;
        IsHoldingMouse = false;
    }

    private void InitPlayer()
    {
        // Spawn player at random edge
        int spawnCol = 0;
        int spawnRow = 0;
        Vector2 offsetDir = Vector2.zero;

        Direction dir = (Direction)Random.Range(0, 4);
        if (dir == Direction.Left)
        {
            // Column -1 is just left of the grid; the spawn tile [row, 0] is used only to place
            // the player one separation further left.
            _playerCol = -1;
            _playerRow = Random.Range(0, _rows);
            spawnCol = 0;
            spawnRow = _playerRow;
            offsetDir = new Vector2(-1,0);
        }
        else if (dir == Direction.Right)
        {
            _playerCol = _columns;
            _playerRow = Random.Range(0, _rows);
            spawnCol = _columns - 1;
            spawnRow = _playerRow;
            offsetDir = new Vector2(1, 0);
        }
        else if (dir == Direction.Up)
        {
            _playerCol = Random.Range(0, _columns);
            _playerRow = -1;
            spawnCol = _playerCol;
            spawnRow = 0;
            offsetDir = new Vector2(0, 1);
        }
        else if (dir == Direction.Down)
        {
            _playerCol = Random.Range(0, _columns);
            _playerRow = _rows;
            spawnCol = _playerCol;
            spawnRow = _rows - 1;
            offsetDir = new Vector2(0, -1);
        }

        // Example: with _separation 2 and a Left spawn, the player sits 2 units left of the edge
        // tile it will first step onto.
        var spawnPos = _gridItems[spawnRow, spawnCol].transform.position + new Vector3(offsetDir.x, offsetDir.y, 0)*_separation;
        // The player object is reused across rounds and only moved after the first Begin.
        if (_player == null)
        {
            _player = Instantiate(_playerPrefab, spawnPos, Quaternion.identity);
        }
        else
        {
            _player.transform.position = spawnPos;
        }
    }

    private void InitEndPoint()
    {
        int spawnCol = 0;
        int spawnRow = 0;
        Vector2 offsetDir = Vector2.zero;

        // The end goes on the opposite side. A player past the last column gets an end at column
        // -1, and a player at row -1, above the grid, gets an end at row _rows below it; the other
        // two cases mirror these.
        if (_playerCol >= _columns) // Right
        {
            _endCol = -1;
            _endRow = Random.Range(0, _rows);
            spawnCol = 0;
            spawnRow = _endRow;
            offsetDir = new Vector2(-1, 0);
        }
        else if (_playerCol < 0) // Left
        {
            _endCol = _columns;
            _endRow = Random.Range(0, _rows);
            spawnCol = _columns - 1;
            spawnRow = _endRow;
            offsetDir = new Vector2(1, 0);
        }
        else if (_playerRow >= _rows) // Up
        {
            _endCol = Random.Range(0, _columns);
            _endRow = -1;
            spawnCol = _endCol;
            spawnRow = 0;
            offsetDir = new Vector2(0, 1);
        }
        else if (_playerRow < 0) // Down
        {
            _endCol = Random.Range(0, _columns);
            _endRow = _rows;
            spawnCol = _endCol;
            spawnRow = _rows - 1;
            offsetDir = new Vector2(0, -1);
        }

        var spawnPos = _gridItems[spawnRow, spawnCol].transform.position + new Vector3(offsetDir.x, offsetDir.y, 0) * _separation;

        print("Endpoint:" + _endRow + "," + _endCol);
        if (_endIndicator == null)
        {
            _endIndicator = Instantiate(_endIndicatorPrefab, spawnPos, Quaternion.identity);
        }
        else
        {
            _endIndicator.transform.position = spawnPos;
        }
    }

    private void ClearGrid()
    {
        if (_gridItems != null)
        {
            var rowCount = _gridItems.GetLength(0);
            var columnCount = _gridItems.GetLength(1);
            for (var i = 0; i < rowCount; i++)
            {
                for (var j = 0; j < columnCount; j++)
                {
                    var gridNote = _gridItems[i, j];
                    // Entries are null when GenerateGrid aborted partway, so Unity's null check
                    // skips tiles that were never created.
                    if (!gridNote)
                    {
                        continue;
                    }
                    Destroy(gridNote.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when the tile is accepted and the sequence is still a valid prefix; every
    /// rejection resets the attempt through PlayedWrongSequence.
    /// </summary>
    public bool AddToSequence(int row, int column, string note)
    {
        // A tile is accepted when it is the first of the attempt or orthogonally adjacent to the
        // previous one: from (1,2), (1,3) has distance 0+1=1 and passes, while (2,3) has 2 and
        // fails.
        print("[GG] BGM Time: " + _bgmSource.time);
        
        // Can they select that key given where they currently are?
        if ((_previousClickCol == -1 && _previousClickRow == -1) ||
            Math.Abs(row - _previousClickRow) + Math.Abs(column - _previousClickCol) == 1)
        {
            // Have they selected this beat timing?
            if (_bgmSource.time >= _beatTime && !_hitThisBeat)
            {
                CurrentSequence += note;
                // Recorded before verifying, so a rejection inside VerifySequence, which resets
                // these to -1, takes precedence.
                _previousClickRow = row;
                _previousClickCol = column;

                // If this is a valid sequence, move the player
                if (VerifySequence())
                {
                    // A full match has already restarted the round through Begin before this flag
                    // is set.
                    _hitThisBeat = true;
                    return true;
                }

                return false;
            }
        }

        if (_bgmSource.time < _beatTime)
        {
            print("[GG] Wrong timing!");
        }
        else
        {
            print("[GG] Row/col is not adjacent: " + _previousClickRow + "," + _previousClickCol);
        }

        // Otherwise, play a wrong animation
        PlayedWrongSequence();
        return false;
    }

    /// <summary>
    /// Prefix check: with RequiredSequence "ABCD", "AB" returns true and waits for more, "AC" fails
    /// and resets, and "ABCD" returns true after starting a new round.
    /// </summary>
    public bool VerifySequence()
    {
        // Verify current sequence
        if (!RequiredSequence.StartsWith(CurrentSequence))
        {
            print("[GG] Does not start with " + CurrentSequence);
            
            // Play wrong animation
            PlayedWrongSequence();
            return false;
        }

        // Perfect!
        if (RequiredSequence == CurrentSequence)
        {
            // Finish edit
            IsHoldingMouse = false;
            Begin();
            return true;
        }

        // Correct so far so keep going!
        return true;
    }

    public void PlayedWrongSequence()
    {
        print("[GG] You are wrong!");
        // Play wrong animation
        Camera.main.DOComplete();
        // DOComplete ends any running shake first, so the camera returns to rest before shaking
        // again.
        Camera.main.DOShakePosition(0.6f,1, 10, 90, true);
        CurrentSequence = string.Empty;
        IsHoldingMouse = false;

        // Clearing the tile hit flags and the previous position lets a fresh attempt start from
        // any tile.
        ResetNoteHitStatus();
        _previousClickCol = -1;
        _previousClickRow = -1;
    }

    private void ResetNoteHitStatus()
    {
        var rowCount = _gridItems.GetLength(0);
        var columnCount = _gridItems.GetLength(1);
        for (var i = 0; i < rowCount; i++)
        {
            for (var j = 0; j < columnCount; j++)
            {
                var gridNote = _gridItems[i, j];
                gridNote.ResetHitStatus();
            }
        }
    }

    /// <summary>
    /// Builds RequiredSequence as a random walk. Each cell starts with its count of grid
    /// neighbours: 2 at corners, 3 on edges, 4 inside. The current cell is set to 0 and each of its
    /// neighbours is decremented, and only neighbours whose count stays above 0 are open. Visited
    /// cells stay at 0, so the walk never revisits a tile. If no direction is open, it logs a
    /// warning and returns with RequiredSequence empty and the canvas not updated.
    /// </summary>
    private void GenerateClickSequence(int length)
    {
        _previousClickRow = -1;
        _previousClickCol = -1;
        CurrentSequence = string.Empty;
        RequiredSequence = string.Empty;

        int[,] criteria = new int[_rows, _columns];

        // Initialise grid criteria
        for (int r = 0; r < _rows; r++)
        {
            for (int c = 0; c < _columns; c++)
            {
                // Corners
                if ((r == 0 && c == 0) || (r == 0 && c == _columns - 1) || (r == _rows - 1 && c == 0) ||
                    (r == _rows - 1 && c == _columns - 1))
                {
                    criteria[r, c] = 2;
                }
                // Edges
                else if (r == 0 || r == _rows - 1 || c == 0 || c == _columns - 1)
                {
                    criteria[r, c] = 3;
                }
                else
                {
                    criteria[r, c] = 4;
                }
            }
        }

        // Pick a random starting position
        var row = Random.Range(0, _rows);
        var col = Random.Range(0, _columns);

        // Append first character
        var sb = new StringBuilder();
        // The first letter comes from the start tile, so for length 3 the loop takes two steps.
        sb.Append(_gridItems[row, col].Note);
        var remaining = length;
        remaining--;

        do
        {
            // Reduce criteria left by iterating current position by 1
            criteria[row, col] = 0;

            // Go through the directions and see if we can move to node
            var openDirections = new List<Direction>();

            // Up
            if (row - 1 >= 0 && col < _columns && col >= 0)
            {
                // Example: stepping next to an edge cell with count 3 lowers it to 2, still open;
                // a cell at 1 drops to 0 and is closed even if never visited.
                criteria[row - 1, col] = Mathf.Max(0, criteria[row - 1, col] - 1);
                if (criteria[row - 1, col] > 0)
                {
                    openDirections.Add(Direction.Up);
                }
            }

            // Down
            if (row + 1 < _rows && col < _columns && col >= 0)
            {
                criteria[row + 1, col] = Mathf.Max(0, criteria[row + 1, col] - 1);
                if (criteria[row + 1, col] > 0)
                {
                    openDirections.Add(Direction.Down);
                }
            }

            // Left
            if (col - 1 >= 0 && row < _rows && row >= 0)
            {
                criteria[row, col - 1] = Mathf.Max(0, criteria[row, col - 1] - 1);
                if (criteria[row, col - 1] > 0)
                {
                    openDirections.Add(Direction.Left);
                }
            }

            // Right
            if (col + 1 < _columns && row < _rows && row >= 0)
            {
                criteria[row, col + 1] = Mathf.Max(0, criteria[row, col + 1] - 1);
                if (criteria[row, col + 1] > 0)
                {
                    openDirections.Add(Direction.Right);
                }
            }

            // Pick a random driection to go
            if (openDirections.Count > 0)
            {
                var move = openDirections[Random.Range(0, openDirections.Count)];
                if (move == Direction.Up)
                {
                    row--;
                }
                else if (move == Direction.Down)
                {
                    row++;
                }
                else if (move == Direction.Left)
                {
                    col--;
                }
                else if (move == Direction.Right)
                {
                    col++;
                }

                // Adjacent letters in the result may repeat, since GenerateGrid keeps only letters
                // two steps apart distinct.
                sb.Append(_gridItems[row, col].Note);
            }
            else
            {
                Debug.LogWarning("[GG] Could not generate click sequence! Out of possible directions");
                return;
            }

            remaining--;
        } while (remaining > 0);

        // Set sequence
        RequiredSequence = sb.ToString();
        _gridCanvas.SetSequence(RequiredSequence);
        print("[GG] Required Sequence: " + RequiredSequence);
    }

    /// <summary>
    /// Places row r r times _separation below the origin and column c (c + 1) times _separation to
    /// its right, since the offset is added before each spawn. Clears the grid and returns false as
    /// soon as a tile has no allowed letter and allowSpaces is false.
    /// </summary>
    private bool GenerateGrid(bool allowSpaces = false)
    {
        ClearGrid();
        _gridItems = new GridNote[_rows, _columns];

        // Start at top left coorner
        var origin = _originObject.transform.position;
        for (var r = 0; r < _rows; r++)
        {
            // Iterate row
            var tilePosition = origin + new Vector3(0, -r * _separation, 0);

            for (var c = 0; c < _columns; c++)
            {
                // Iterate column
                tilePosition += new Vector3(_separation, 0, 0);

                // Spawn new grid item
                var newGridItem = Instantiate(_gridItemPrefab, tilePosition, Quaternion.identity);
                newGridItem.transform.SetParent(_originObject.transform, false);
                newGridItem.transform.localPosition = tilePosition - origin;

                // Add controller reference
                var gridNote = newGridItem.GetComponent<GridNote>();
                gridNote.Controller = this;
                gridNote.Row = r;
                gridNote.Column = c;

                // Set random character
                var possibilities = _possibleKeys;

                // Each tile removes from _possibleKeys every occurrence of the letters on already
                // placed tiles two steps away: two left, two above, and both upper diagonals. The
                // four neighbours of any tile are pairwise two steps apart, so they always carry
                // different letters. FindMovableSpot relies on that for unique keys.
                _gridItems[r, c] = gridNote;

                // Ensure that no current neighbouring character can spell a word with this one
                if (r > 0 && c > 0)
                {
                    // Check diagonal
                    possibilities = possibilities.Replace(_gridItems[r - 1, c - 1].Note, string.Empty);
                }

                if (c > 1)
                {
                    // Check item to the left
                    possibilities = possibilities.Replace(_gridItems[r, c - 2].Note, string.Empty);
                }

                if (r > 0 && c < _columns - 1)
                {
                    // Check diagonal
                    possibilities = possibilities.Replace(_gridItems[r - 1, c + 1].Note, string.Empty);
                }

                if (r > 1)
                {
                    // Check above item
                    possibilities = possibilities.Replace(_gridItems[r - 2, c].Note, string.Empty);
                }

                // Example: with _possibleKeys "ABCD" and the checked tiles showing A, B, C and D,
                // nothing is left, the tile gets a space and the grid is discarded.
                if (possibilities.Length <= 0)
                {
                    // Don't worry too much if spaces are allowed
                    gridNote.SetText(" ");
                    if (!allowSpaces)
                    {
                        ClearGrid();
                        return false;
                    }
                }
                else
                {
                    var letterIndex = Random.Range(0, possibilities.Length);
                    var letter = possibilities[letterIndex].ToString();
                    gridNote.SetText(letter);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Moves the player one tile when the key matches the letter of a tile next to it; unmatched
    /// keys, or keys arriving while CanMove is false, are ignored.
    /// </summary>
    public void ProcessInput(string key)
    {
        var dir = FindMovableSpot(key);
        if (dir == null || CanMove == false)
        {
            // Invalid spot
            return;
        }

        // MoveTo refuses steps that leave the grid, so the player never walks back out to an
        // outside cell.
        var moved = MoveTo(dir.Value);
        if (moved)
        {
            // Move player
            _player.transform.DOMove(_gridItems[_playerRow,_playerCol].transform.position, 0.4f);

            // Play note
            _instrumentPlayer.PlaySound(key);

            // Check win condition
            CheckCompletion();
        }
    }

    /// <summary>
    /// The end marker is outside the grid, so this holds only when the player is on the edge tile
    /// orthogonally next to it; an end at (-1, 2) is reached from (0, 2).
    /// </summary>
    private void CheckCompletion()
    {
        // Reached end
        if ((_playerRow-1 == _endRow && _playerCol == _endCol) || (_playerRow+1 == _endRow && _playerCol == _endCol) ||
            (_playerRow == _endRow && (_playerCol -1) == _endCol) || (_playerRow == _endRow && (_playerCol + 1) == _endCol))
        {
            // Have won!
            CanMove = false;
            // Begin runs only after the 0.5 s delay and the 0.5 s move, and it sets CanMove back
            // to true.
            _player.transform.DOMove(_endIndicator.transform.position, 0.5f).OnComplete(() =>
                Begin()).SetDelay(0.5f);
        }
    }

    /// <summary>
    /// Maps each letter the player can step onto to its direction and returns the one for key, or
    /// null. From outside the grid only the single adjacent edge tile is offered.
    /// </summary>
    public Direction? FindMovableSpot(string key)
    {
        Dictionary<string, Direction> movableSpots = new Dictionary<string, Direction>();

        // Check if player is on outside
        if (_playerCol >= _columns) // Right
        {
            movableSpots.Add(_gridItems[_playerRow, _columns-1].Note, Direction.Left);
        }
        else if (_playerCol < 0) // Left
        {
            movableSpots.Add(_gridItems[_playerRow, 0].Note, Direction.Right);
        }
        else if (_playerRow < 0) // Down
        {
            movableSpots.Add(_gridItems[0, _playerCol].Note, Direction.Down);
        }
        else if (_playerRow >= _rows) // Up
        {
            movableSpots.Add(_gridItems[_rows-1, _playerCol].Note, Direction.Up);
        }
        else
        {
            // Top
            if (_playerRow - 1 >= 0 && _playerCol < _columns && _playerCol >= 0)
            {
                movableSpots.Add(_gridItems[_playerRow - 1, _playerCol].Note, Direction.Up);
            }
            // Down
            if (_playerRow + 1 < _rows && _playerCol < _columns && _playerCol >= 0)
            {
                movableSpots.Add(_gridItems[_playerRow + 1, _playerCol].Note, Direction.Down);
            }
            // Left
            if (_playerCol - 1 >= 0 && _playerRow < _rows && _playerRow >= 0)
            {
                movableSpots.Add(_gridItems[_playerRow, _playerCol - 1].Note, Direction.Left);
            }
            // Right
            if (_playerCol + 1 < _columns && _playerRow < _rows && _playerRow >= 0)
            {
                movableSpots.Add(_gridItems[_playerRow, _playerCol + 1].Note, Direction.Right);
            }
        }

        if (movableSpots.ContainsKey(key))
        {
            return movableSpots[key];
        }
        return null;
    }
    
    /// <summary>
    /// Returns false without moving when the step would leave the grid. From column -1 a Right step
    /// reaches column 0, while a Left step from column 0 returns false.
    /// </summary>
    public bool MoveTo(Direction dir)
    {
        if (dir == Direction.Up)
        {
            if (_playerRow - 1 < 0)
            {
                return false;
            }
            _playerRow--;
        }
        else if (dir == Direction.Down)
        {
            if (_playerRow + 1 >= _rows)
            {
                return false;
            }
            _playerRow++;
        }
        else if (dir == Direction.Left)
        {
            if (_playerCol - 1 < 0)
            {
                return false;
            }
            _playerCol--;
        }
        else if (dir == Direction.Right)
        {
            if (_playerCol + 1 >= _columns)
            {
                return false;
            }
            _playerCol++;
        }

        return true;
    }

    private void Update()
    {
        // _hitThisBeat survives only while the music time is at or past _beatTime; any frame
        // before that clears it.
        if (_hitThisBeat && _bgmSource.time >= _beatTime)
        {
        }
        else
        {
            _hitThisBeat = false;
        }
        

        // Releasing the button mid-drag fails the attempt; a completed sequence avoids this
        // because VerifySequence clears IsHoldingMouse first.
        if (IsHoldingMouse && Input.GetMouseButtonUp(0))
        {
            print("[GG] Was holding mouse, now released");
            
            IsHoldingMouse = false;
            PlayedWrongSequence();
        }
    }
}
