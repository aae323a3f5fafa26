using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using QuickBooksRequests;

namespace BackEnd.Tests
{
    // A copy of the QuickBooks stand-in's sample company (sessions write back to it), and provider operations run on
    // it as the engine runs them: the inputs in an engine item, the rows the operation emits collected.
    internal sealed class SampleCompany : IDisposable, IItemWriter
    {
        public readonly string FilePath = RemoteConnectorTests.CopyCompany();
        public readonly List<DataRow2> Rows = new List<DataRow2>();

        public string Conn => "CompanyFile=\"" + FilePath + "\" ApplicationName=BackEndTests";

        public XElement Load() => XElement.Load(FilePath);

        // Inputs are name, value pairs; "name#" adds a value to a list input, "name#N" sets its N-th value.
        public List<DataRow2> Run(ISessionContext operation, params string[] inputs)
        {
            DataServiceAdapter input = new DataServiceAdapter(new DataRow2());
            input.SetValue("conn", Conn);
            input.SetValue("outputitem", "transaction");
            input.SetValue("connectionguid", Guid.NewGuid().ToString());
            // Inputs are read in pairs, so an odd count throws on the last name. They are set
            // after the defaults above.
            for (int i = 0; i < inputs.Length; i += 2)
                input.SetValue(inputs[i], inputs[i + 1]);
            // Run always returns this same list, so a list kept from an earlier Run is emptied
            // here as well.
            Rows.Clear();
            operation.Attach(new ProviderBridge(null, input, new DataServiceAdapter(new DataRow2()), null, this));
            return Rows;
        }

        void IItemWriter.Emit(RequestContext context, DataRow2 row)
        {
            // The emitted row is stored as a copy, so collected rows never share the instance the
            // emitter passed.
            DataRow2 copy = new DataRow2();
            copy.MergeFrom(row, true);
            Rows.Add(copy);
        }

        public void Dispose()
        {
            // This removes the whole directory holding the copy, so each CopyCompany result needs
            // a directory of its own.
            Directory.Delete(Path.GetDirectoryName(FilePath), true);
        }
    }
}
