namespace ElriLin
{
    /// <summary>
    /// A group of endpoints: its full name ("Parent >> Child") and id, its parent, its machines and those of its children.
    /// </summary>
    public class Group
    {
        public string Text { get; set; }
        public string Value { get; set; }
        public string ParentId { get; set; }
        public int Count { get; set; }
        public int CountChildren { get; set; }
        public string ChildrenIds { get; set; }
        public string Policy { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
