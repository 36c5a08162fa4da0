namespace ElriLin
{
    /// <summary>
    /// A policy: its name and id.
    /// </summary>
    public class Policy
    {
        public string Text { get; set; }
        public string Value { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
