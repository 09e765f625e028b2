/*
 * Abstract base for data types, which supplies their names and a factory creating an IO for a pou;
 * by default no alternate IO type is accepted.
 */
using DrasaRia.PLFile;

namespace plcsim
{
    public abstract class datatype : PLCsimItem
    {
        public datatype(PLCsim Sim) : base(Sim) { }
        public abstract IO createIO(string name, pou Owner);
        public abstract string TypeName { get; }
        public abstract string Name { get; }

        public virtual bool canGetAlternateIO(datatype type)
        {
            return false;
        }
    }
}
