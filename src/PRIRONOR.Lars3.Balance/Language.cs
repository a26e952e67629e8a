namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// A language the balance supports: its id on the balance and its name.
    /// </summary>
    public class Language
    {
        public Language(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
