/*
 * Builds a wall from tile renderers laid over a width by height grid of intact cells, and rebuilds
 * it whenever a cell is shot out. GenerateWall destroys the previous segments, then scans each row
 * and places one stretched tile per unbroken horizontal run, recording its cell rectangle in a
 * DestructibleWallSegment. Hits on a segment come back to TakeDamage, which maps the point to a
 * cell, clears it and regenerates, so grid is the state kept between rebuilds.
 */
using UnityEngine;
using System.Collections.Generic;
[ExecuteInEditMode]
public class DestructibleWall : MonoBehaviour, IDamageable<int>
{
  public Renderer pr_WallTile;
    public int width;
    public int height;

    public float TileScale = 0.2f;

    /// <summary>
    /// True means the cell is intact; indexed [x, y] in tile units.
    /// </summary>
    bool[,] grid;

    List<DestructibleWallSegment> Segments = new List<DestructibleWallSegment>();

    //*Spawn Objects for editor Preview
    private void OnEnable()
    {
        GenerateWall();
    }

    /// <summary>
    /// Cells past the right or top edge count as blocked, which lets the row scan close its last
    /// run.
    /// </summary>
    bool Blocked(int x, int y)
    {
        if (x >= width || y >= height)
        {
            return true;
        }
        if (!grid[x, y])
        {
            return true;
        }
        // Did we have a previous Wall here?
        foreach (var seg in Segments)
        {
            if (x >= seg.PivotX && x < seg.PivotX + seg.Width && y >= seg.PivotY && y < seg.PivotY + seg.Height)
            {
                return true;
            }
        }


        return false;
    }

    void Clear()
    {
        foreach (DestructibleWallSegment _seg in Segments)
        {
            if (_seg != null)
            {
                // Listed segments are destroyed first, then any remaining children, so tiles
                // missing from the list are removed as well.
                DestroyImmediate(_seg.gameObject);
            }
        }

        // Backwards, as each removal shifts the later children down.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
        Segments.Clear();
    }

    void GenerateWall()
    {
        Clear();
        print("Generate Wall");
        // The grid is made once with every cell intact; cells cleared in TakeDamage stay cleared
        // for the layout.
        if (grid == null)
        {
            grid = new bool[width, height];

            for (int x=0;x<width; x++)
            {
                for (int y=0;y<height;y++)
                {
                    grid[x, y] = true;
                }
            }
        }

        // One segment for each run of intact cells in a row. The loop runs one past width so that
        // the edge cell counts as blocked and closes off the last run.
        for (int y = 0; y < height; y++)
        {
            int pivotX = -1;
            for (int x = 0; x < width + 1; x++)
            {
                if (!Blocked(x, y))
                {
                    if (pivotX < 0)
                    {
                        pivotX = x;
                    }
                }
                else if (pivotX >= 0)
                {
                    // Example: width 5 with cell 2 cleared gives one segment at x 0 of width 2 and
                    // one at x 3 of width 2.
                    AddSegment(pivotX, y, x - pivotX, 1);
                    pivotX = -1;
                }
            }
        }

    }

    /// <summary>
    /// A _height of 0 makes a square segment, _width cells on each side.
    /// </summary>
    void AddSegment(int _pivotX, int _pivotY, int _width, int _height=0)
    {
        print(" AddSegment: x" + _pivotX + " y" + _pivotY + " width" + _width + " heigth" + _height + " Amount: " + (Segments.Count + 1));

        // A failure while building one segment is printed and skipped, so the rest of the wall is
        // still built.
        try
        {
            if (_height == 0)
            {
                _height = _width;
            }

            Renderer _segm = Instantiate(pr_WallTile, transform);
            // Position and scale are cells times TileScale: a tile at cell (3, 1) with width 2
            // sits at local (0.6, 0.2) and is scaled 0.4 by 0.2 with the default 0.2.
            _segm.transform.localPosition = new Vector2(_pivotX, _pivotY)*TileScale;
            _segm.transform.localScale = new Vector3(_width, _height, 1)*TileScale;
            DestructibleWallSegment _w= _segm.gameObject.AddComponent<DestructibleWallSegment>();

            _w.Init(_pivotX, _pivotY,_width, _height, _segm, this);
            Segments.Add(_w);
         }
        catch (System.Exception ex)
        {
            print(ex);
        }
    }

    public void TakeDamage(int _damage, int _force = 0)
    {
        
    }

    public void TakeDamage(ProjectileHit _hit)
    {
        // Determine position od Hit.
      int hitX= (int) (transform.InverseTransformPoint(_hit.vPoint).x / TileScale);
       int hitY = (int)(transform.InverseTransformPoint(_hit.vPoint).y / TileScale);


        print("hitX " + hitX + " hitY " + hitY + " grid Width " + grid.Length);


        // Hits outside the grid change nothing and cause no rebuild.
        if (hitX<0 || hitX>=width||hitY<0|| hitY>=height) { return; }

        grid[hitX, hitY] = false;
        GenerateWall();
    }

    public Character GetParentCharacter()
    {
        return null;
    }

    public Transform GetTransform()
    {
        return transform;
    }
}
