/*
 * Checks how EditComponentData writes itself into an AutoCAD ResultBuffer for LISP. Component()
 * gives a filled record whose WebLink is null, and each test sets the pin list, calls
 * AddToResultBuffer and reads the buffer back.
 */
using System;
using System.Collections.ObjectModel;
using Autodesk.ACE.LispUtil;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Xunit;

namespace Tests.LispUtilTests
{
    public class EditComponentDataTests
    {
        static EditComponentData Component()
        {
            return new EditComponentData
            {
                CatalogNumber = "800T", Manufacturer = "AB", AssemblyCode = "A1", TextValue = "PB",
                Category = "PB", WebLink = null, Installation = "I1", Location = "L1",
                Description1 = "D1", Description2 = "D2", Description3 = "D3",
                AltCatalogNumber1 = "C2", AltManufacturer1 = "M2", AltAssemblyCode1 = "A2", AltCategory1 = "K2"
            };
        }

        [Fact]
        public void AddToResultBuffer_AppendsOneListWithPinsAsSublistAndNilForNullStrings()
        {
            EditComponentData data = Component();
            data.PinList = new Collection<string> { "1", "2" };
            data.Context = EditComponentData.EditContext.EMXAccept;
            ResultBuffer rb = new ResultBuffer(new TypedValue((int)LispDataType.Text, "before"));

            data.AddToResultBuffer(rb);

            // The codes are LispDataType values: 5016 and 5017 open and close a list, 5005 is
            // text, 5019 is nil and 5003 is a short integer. The existing "before" item stays
            // first, the record follows as one list, the pins form a nested list inside it, and
            // the null WebLink becomes nil.
            Assert.Equal("((5005,before)(5016,)(5005,800T)(5005,AB)(5005,A1)(5016,)(5005,1)(5005,2)(5017,)"
                + "(5005,PB)(5005,PB)(5019,)(5005,I1)(5005,L1)(5005,D1)(5005,D2)(5005,D3)(5003,1)"
                + "(5005,C2)(5005,M2)(5005,A2)(5005,K2)(5017,))", rb.ToString());
        }

        [Fact]
        public void AddToResultBuffer_GivesNilForAnEmptyPinList()
        {
            EditComponentData data = Component();
            data.PinList = new Collection<string>();
            ResultBuffer rb = new ResultBuffer();

            data.AddToResultBuffer(rb);

            TypedValue[] values = rb.AsArray();
            // In the test above 22 values follow "before". An empty pin list turns the four pin
            // values (list begin, 1, 2, list end) into one nil, so 22 - 3 = 19. That nil sits at
            // index 4, after the list begin and the three texts.
            Assert.Equal(19, values.Length);
            Assert.Equal((int)LispDataType.Nil, values[4].TypeCode);
        }
    }
}
