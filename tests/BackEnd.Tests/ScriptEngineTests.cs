/*
 * Scripts run through Run, which takes the session bridge from a fresh ProviderHost and reads its
 * RequestContext. It then passes the script to a ScriptFileEntry under the name test.rsd and
 * returns the context, so assertions read the items the script left, mostly "out". Expression
 * tests evaluate text with AttributeValue against that context. Several tests repeat under both
 * host kinds NewHost offers, so keywords, formatters and registered operations must resolve with
 * and without the type resolver. The last test runs an operation through ProviderHost.Execute with
 * a CacheWriter as the host's filter.
 */
using System.Collections;
using QuickBooksRequests;
using Xunit;

namespace BackEnd.Tests
{
    // The script and operation engine as the connection runs it: a ProviderHost with the connection's type resolver,
    // scripts compiled by ScriptFileEntry and run in the host's RequestContext, operations run by ProviderHost.Execute.
    public class ScriptEngineTests
    {
        // the connection's host; without the type resolver it is the host FunctionRegistry makes for custom functions
        private static ProviderHost NewHost(bool resolver = true)
        {
            return resolver ? new ProviderHost(null, null, TypeResolver.GetInstance()) : new ProviderHost(null, null);
        }

        private static RequestContext Run(string script, bool resolver = true)
        {
            RequestContext context = ((ProviderBridge)NewHost(resolver).GetSession()).B();
            context.GetOrCreateVariable("_connection"); // the connection's settings item (its bindings), here empty
            ScriptFileEntry entry = new ScriptFileEntry(null);
            entry.v(null, "test.rsd", script, null, null);
            entry.e(context);
            return context;
        }

        [Fact]
        public void SetCheckEqualsTryThrowCatch()
        {
            // Traced: name is Acme, so copy is Acme and only the first equals fires, and check on
            // the missing attribute takes its else branch. The throw skips the set after it and
            // the E2 catch is passed over. The E* catch then matches E1 and writes "E1:boom Acme",
            // and the finally block still runs.
            RequestContext context = Run(
                "<mirorel:set attr=\"name\" value=\"Acme\"/>" +
                "<mirorel:set item=\"out\" attr=\"copy\" value=\"[name]\"/>" +
                "<mirorel:equals attr=\"name\" value=\"Acme\"><mirorel:set item=\"out\" attr=\"eq\" value=\"yes\"/></mirorel:equals>" +
                "<mirorel:equals attr=\"name\" value=\"Other\"><mirorel:set item=\"out\" attr=\"ne\" value=\"wrong\"/></mirorel:equals>" +
                "<mirorel:check attr=\"missing\"><mirorel:set item=\"out\" attr=\"chk\" value=\"wrong\"/>" +
                "<mirorel:else><mirorel:set item=\"out\" attr=\"chk\" value=\"else\"/></mirorel:else></mirorel:check>" +
                "<mirorel:check value=\"[name]\"><mirorel:set item=\"out\" attr=\"val\" value=\"set\"/></mirorel:check>" +
                "<mirorel:try><mirorel:throw code=\"E1\" desc=\"boom [name]\"/>" +
                "<mirorel:set item=\"out\" attr=\"after\" value=\"wrong\"/>" +
                "<mirorel:catch code=\"E2\"><mirorel:set item=\"out\" attr=\"e2\" value=\"wrong\"/></mirorel:catch>" +
                "<mirorel:catch code=\"E*\"><mirorel:set item=\"out\" attr=\"caught\" value=\"[_code]:[_description]\"/></mirorel:catch>" +
                "<mirorel:finally><mirorel:set item=\"out\" attr=\"fin\" value=\"done\"/></mirorel:finally></mirorel:try>");
            DataRow2 output = context.FindItem("out");
            Assert.Equal("Acme", output.S("copy"));
            Assert.Equal("yes", output.S("eq"));
            Assert.Null(output.S("ne"));
            Assert.Equal("else", output.S("chk"));
            Assert.Equal("set", output.S("val"));
            Assert.Null(output.S("after"));
            Assert.Null(output.S("e2"));
            Assert.Equal("E1:boom Acme", output.S("caught"));
            Assert.Equal("done", output.S("fin"));
        }

        [Fact]
        public void UncaughtThrowAndBadScriptsFail()
        {
            // The only catch is for E2, so E1 leaves the try and reaches the caller as a
            // ScriptException carrying code E1 and description boom.
            ScriptException thrown = Assert.Throws<ScriptException>(() => Run(
                "<mirorel:try><mirorel:throw code=\"E1\" desc=\"boom\"/><mirorel:catch code=\"E2\"/></mirorel:try>"));
            Assert.Equal("E1", thrown.v());
            Assert.Equal("boom", thrown.B());
            // The three bad scripts are an unknown keyword, a set with no attr, and an equals tag
            // that is never closed.
            Assert.Throws<ScriptException>(() => Run("<mirorel:nosuch/>"));
            Assert.Throws<ScriptException>(() => Run("<mirorel:set value=\"x\"/>"));
            Assert.Throws<ScriptException>(() => Run("<mirorel:equals attr=\"a\">"));
        }

        [Theory]
        [InlineData("[name]", "Acme")]
        [InlineData("x[out.a]y", "x1y")]
        [InlineData("\\[name\\]", "[name]")]
        [InlineData("Hi [name | upper]!", "Hi ACME!")]
        [InlineData("[name | left(2) | lower]", "ac")]
        [InlineData("[name | replace2('c', [out.a])]", "A1me")]
        [InlineData("['lit' | upper]", "LIT")]
        [InlineData("[out.zero | atan]", "0")]
        [InlineData("[out.zero | QuickBooksRequests.AtanFunction]", "0")]
        [InlineData("[out.lines | getitemname(2)][out.lines | getitemquantity(2)][out.lines | getitemcount]", "Bolt52")]
        [InlineData("[missing]", "")]
        public void AttributeExpressions(string text, string expected)
        {
            foreach (bool resolver in new[] { true, false })
            {
                // Worked: "x[out.a]y" gives x1y. Formatters apply left to right, so left(2) gives
                // Ac and lower then gives ac. For "2*Nut+5*Bolt", index 2 gives Bolt and 5 and the
                // count is 2, hence Bolt52. A missing attribute gives an empty string.
                RequestContext context = Run("<mirorel:set attr=\"name\" value=\"Acme\"/><mirorel:set item=\"out\" attr=\"a\" value=\"1\"/>" +
                    "<mirorel:set item=\"out\" attr=\"zero\" value=\"0\"/><mirorel:set item=\"out\" attr=\"lines\" value=\"2*Nut+5*Bolt\"/>", resolver);
                Assert.Equal(expected, new AttributeValue(text, null).a(context));
            }
        }

        [Fact]
        public void UnsetWithNamespaceOfMissingItemIsIgnored()
        {
            // The unset names an item that does not exist; the set after it still running shows no
            // error was raised.
            RequestContext context = Run("<mirorel:unset item=\"nosuch\" ns=\"xmlns:x=urn:x\"/><mirorel:set item=\"out\" attr=\"after\" value=\"yes\"/>");
            Assert.Equal("yes", context.FindItem("out").S("after"));
        }

        [Fact]
        public void UnknownFormatterFails()
        {
            RequestContext context = Run("");
            // ThrowsAny also accepts an exception of a type derived from FileReadException.
            Assert.ThrowsAny<FileReadException>(() => new AttributeValue("[x | nosuchformatter]", null).a(context));
        }

        [Fact]
        public void OperationRowsReachTheReader()
        {
            ProviderHost host = NewHost();
            CacheWriter reader = new CacheWriter(host.GetSession(), false);
            host.SetFilter(reader);
            // ConnectionTester's result reaches the CacheWriter set as the host's filter as a
            // single entry whose success value is "true".
            host.ApplySettings(new Hashtable());
            host.Execute(new ConnectionTester());
            Assert.Single(reader.GetEntries());
            Assert.Equal("true", reader.GetEntries().W(0).PX("success"));
            // registered operations reached by the names scripts call them by (ReportSchemaGenerator writes the first)
            foreach (bool resolver in new[] { true, false })
            {
                RequestContext context = Run("", resolver);
                // Each script-facing name must map to this operation type under both host kinds.
                Assert.IsType<PushProcedureOperation>(context.FindFunction("quickbooksadoDesktopExecuteReport"));
                Assert.IsType<ConnectionTestOperation>(context.FindFunction("quickbooksadoDesktopTestConnection"));
                Assert.IsType<TablesCommand>(context.FindFunction("adoGetTables"));
                Assert.IsType<ProfileOperation>(context.FindFunction("mirorelProfile"));
            }
        }
    }
}
