/*
 * Pairs a code with a value, both strings set together by the constructor; each property is a
 * plain read-write wrapper over its private field, with no checks, so null passes through.
 */
using System.Data.Common;

namespace ImportDSN
{
    class ElementDSN
    {
        private string FCodeDsn;
        private string FValueDsn;

        public string CodeDsn
        {
            get { return FCodeDsn; }
            set { FCodeDsn = value; }
        }
        public string ValueDsn
        {
            get { return FValueDsn; }
            set { FValueDsn = value; }
        }


        public ElementDSN(string aCodeDSN, string aValueDSN)
        {
            this.CodeDsn = aCodeDSN;
            this.ValueDsn = aValueDSN;
        }
    }

}
