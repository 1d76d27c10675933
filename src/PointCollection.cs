/// <summary>
/// Holds a growable list of 2D points, converting integer coordinates to Vector2s.
/// </summary>
public class PointCollection {
  public System.Collections.Generic.List<UnityEngine.Vector2> Points;
  public PointCollection() {
    Points = new System.Collections.Generic.List<UnityEngine.Vector2>();
  }
  public void Add(int x, int y) {
    Points.Add(new UnityEngine.Vector2(x, y));
  }
}
