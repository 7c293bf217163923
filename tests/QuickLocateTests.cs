using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WelviVio.HVAC;
using Xunit;
using static WelviVio.Tests.Host;

namespace WelviVio.Tests
{
    public class QuickLocateTests
    {
        [Fact]
        public void TwoPointLineMakesOneChainedDimensionOverTheCrossedElements()
        {
            using (var host = new Host())
            {
                // Walls and grids are found where the line meets their start, as the add-in reads them.
                var wall1 = host.Wall(P(0, 0), P(0, 3000));
                var wall2 = host.Wall(P(6000, 0), P(6000, -3000));
                var grid = host.Grid(P(1000, 0), P(1000, 3000));
                var pipe = host.Pipe(P(2000, -3000, 2500), P(2000, 3000, 2500));
                var duct = host.Duct(P(3500, -3000, 2800), P(3500, 3000, 2800));
                var tray = host.Tray(P(5000, -3000, 2600), P(5000, 3000, 2600));
                host.Click<FormQuickLocate>(f => { f.cmbTextFont.Text = "Courier"; f.cmbTextHeight.Text = "5"; });
                host.Queue(P(-500, 0), P(6500, 0));

                Assert.Equal(Result.Succeeded, host.Run(new CmdQuickLocate()));

                var dim = host.All<Dimension>().Single();
                var referenced = dim.References.Cast<Reference>().Select(r => host.Doc.GetElement(r.ElementId)).Distinct().ToList();
                // Grids join a chain where they are seen end-on (in sections), not in plan.
                Assert.Equal(new Element[] { wall1, wall2, pipe, duct, tray }.Select(e => e.Id), referenced.Select(e => e.Id).OrderBy(id => id.IntegerValue));
                // Walls, the duct and the tray by their two side faces, the round pipe by its axis.
                Assert.Equal(8, dim.References.Cast<Reference>().Count(r => r.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_SURFACE));
                Assert.Equal("Courier尺寸样式字高5mm", dim.DimensionType.Name);
                Assert.Equal("Courier", dim.DimensionType.get_Parameter(BuiltInParameter.TEXT_FONT).AsString());
                Assert.Equal(5 / 304.8, dim.DimensionType.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble(), 9);
                Assert.Empty(host.Messages);
            }
        }
    }
}
