/*
 * Holds SQL text with its parameter collection, as ModelQuery stores them.
 */
namespace cz.belletix.db
{
    public class Query
    {
        public string Sql { get; set; }
        public LibDBParameterCollection Params { get; set; }
    }

    
}
