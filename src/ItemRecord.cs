/// <summary>
/// Plain data record pairing an id and rank with a label.
/// </summary>
public class ItemRecord {
    public int Id;
    public int Rank;
    public string Label;

    public ItemRecord( int id, int rank, string label ) {
        Id = id;
        Rank = rank;
        Label = label;
    }
}
