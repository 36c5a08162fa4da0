namespace ElriLin
{
    /// <summary>
    /// A scan schedule: its name and id.
    /// </summary>
    public class Schedule
    {
        public string Text { get; set; }
        public string Value { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
