/*
 * Stores placed joint gears in a flat array for one slot layer of the grid. Full-grid coordinates,
 * which interleave cells and slots, become local indices by subtracting the layer's offset and
 * halving.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Utilities;

namespace Game.Songs.Mother.Minigame {
  public abstract class PartialList : IEnumerable<PlacedJointGear> {
    private readonly PlacedJointGear[] list;
    
    private int Width;
    private int Height;

    private int XOffset;
    private int YOffset;

    public PartialList(int width, int height, int xOffset, int yOffset) {
      Width = width;
      Height = height;
      XOffset = xOffset;
      YOffset = yOffset;
      
      // With a width and height of 4, an x offset of 1 and a y offset of 0, the array has 3 * 4 =
      // 12 entries.
      list = new PlacedJointGear[(width - xOffset) * (height - yOffset)];
    }

    public PlacedJointGear this[int index] {
      get { return list[index]; }
      set { list[index] = value; }
    }
    
    public PlacedJointGear this[int x, int y] {
      // Row-major with stride Width - XOffset, so with stride 3 local (2,1) maps to index 5.
      get => list[(x + y * (Width - XOffset))];
      set => list[(x + y * (Width - XOffset))] = value;
    }

    public int Length => list.Length;
    public PlacedJointGear[] List => list;

    public bool IsValid(int x, int y) {
      // Only checks the upper bound of the index.
      return x + y * (Width - XOffset) < list.Length;
    }
    
    public bool IsGlobalValid(int x, int y) {
      return ToLocalX(x) + ToLocalY(y) * (Width - XOffset) < list.Length;
    }

    public bool IsGlobalCoordsMatching(int x, int y) {
      // Parity test: with offset 1, global x 3 qualifies and x 4 does not.
      return (x + XOffset).IsEven() && (y + YOffset).IsEven();
    }

    public int ToLocalX(int x) {
      // Integer division truncates; with XOffset 1, global x 5 becomes local 2.
      return (x - XOffset) / 2;
    }

    public int ToLocalY(int y) {
      return (y - YOffset) / 2;
    }

    public int ToLocalIndex(int x, int y) {
      return ToLocalX(x) + ToLocalY(y) * (Width - XOffset);
    }

    public IEnumerator<PlacedJointGear> GetEnumerator() {
      foreach (PlacedJointGear element in list) {
        yield return element;
      }
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return list.GetEnumerator();
    }
  }
}
