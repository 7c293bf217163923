/*
 * End-to-end tests of the quick-locate command, run through Execute on a Host. Form clicks, Esc
 * presses and picks are queued before Run, in the order the command takes them. The command takes
 * either two points of a line or a box and a place, and makes one chained dimension over the
 * elements found. Each test checks which elements the chain refers to and by which faces, the
 * direction and position of the chain, the dimension type it made, and the messages shown. The
 * cases cover a section view, linked and unloaded models, an arc wall, a line that crosses
 * nothing, and a 3D view.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using WelviVio.HVAC;
using Xunit;
using static WelviVio.Tests.Host;

namespace WelviVio.Tests
{
    public class QuickLocateTests
    {
        /// <summary>
        /// Distinct collapses the two side-face references of a wall, duct or tray into one id.
        /// Sorting by id lets each test list the expected elements in the order it built them.
        /// </summary>
        private static ElementId[] Referenced(Host host, Dimension dim) =>
            dim.References.Cast<Reference>().Select(r => r.ElementId).Distinct().OrderBy(id => id.IntegerValue).ToArray();

        private static ElementId[] Ids(params Element[] elements) => elements.Select(e => e.Id).ToArray();

        [Fact]
        public void TwoPointLineMakesOneChainedDimensionOverTheCrossedElements()
        {
            using (var host = new Host())
            {
                // Walls are found where the line meets their start, as the add-in reads them.
                var wall1 = host.Wall(P(0, 0), P(0, 3000));
                var wall2 = host.Wall(P(6000, 0), P(6000, -3000));
                host.Grid(P(1000, -3000), P(1000, 3000));
                var pipe = host.Pipe(P(2000, -3000, 2500), P(2000, 3000, 2500));
                var duct = host.Duct(P(3500, -3000, 2800), P(3500, 3000, 2800));
                var tray = host.Tray(P(5000, -3000, 2600), P(5000, 3000, 2600));
                // The form click is queued ahead of the points, so the font and text height are
                // set at the first pick, before the line is given.
                host.Click<FormQuickLocate>(f => { f.cmbTextFont.Text = "Courier"; f.cmbTextHeight.Text = "5"; });
                // The line runs at y = 0 from x = -500 to 6500 mm, past both walls, so it crosses
                // every element built above.
                host.Queue(P(-500, 0), P(6500, 0));

                Assert.Equal(Result.Succeeded, host.Run(new CmdQuickLocate()));

                var dim = host.All<Dimension>().Single();
                // Grids join a chain where they are seen end-on (in sections), not in plan.
                Assert.Equal(Ids(wall1, wall2, pipe, duct, tray), Referenced(host, dim));
                // Walls, the duct and the tray by their two side faces, the round pipe by itself.
                Assert.Equal(8, dim.References.Cast<Reference>().Count(r => r.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_SURFACE));
                // The chain runs along the picked line, which lies on the X axis; either sense is
                // accepted.
                Assert.True(((Line)dim.Curve).Direction.IsAlmostEqualTo(XYZ.BasisX) || ((Line)dim.Curve).Direction.IsAlmostEqualTo(-XYZ.BasisX));
                // The type name joins the font, a fixed text, the height and "mm", so Courier at 5
                // gives this name.
                Assert.Equal("Courier尺寸样式字高5mm", dim.DimensionType.Name);
                Assert.Equal("Courier", dim.DimensionType.get_Parameter(BuiltInParameter.TEXT_FONT).AsString());
                // A 5 mm text height is stored in feet, 5 / 304.8, and compared to nine decimal
                // places.
                Assert.Equal(5 / 304.8, dim.DimensionType.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble(), 9);
                Assert.Equal(1, dim.DimensionType.get_Parameter(BuiltInParameter.TEXT_BOX_VISIBILITY).AsInteger());
                Assert.Empty(host.Messages);
                // After Run no quick-locate form is left open.
                Assert.Empty(System.Windows.Forms.Application.OpenForms.OfType<FormQuickLocate>());
            }
        }

        [Fact]
        public void BoxModeDimensionsThePipelinesTheBoxMeetsAtThePickedPlace()
        {
            using (var host = new Host())
            {
                var pipe = host.Pipe(P(0, -3000, 2500), P(0, 3000, 2500));
                var duct = host.Duct(P(1500, -3000, 2800), P(1500, 3000, 2800));
                var tray = host.Tray(P(3000, -3000, 2600), P(3000, 3000, 2600));
                // This pipe at x = 9000 mm lies outside the picked box and must stay out of the
                // chain.
                host.Pipe(P(9000, -3000, 2500), P(9000, 3000, 2500));
                // The user switches to box mode at the first pick, and presses Esc to start again.
                host.Click<FormQuickLocate>(f => f.rdoPickBox.Checked = true);
                host.Esc();
                // The box spans x = -1000 to 4000 mm and y = -500 to 500 mm, which takes in the
                // runs at x = 0, 1500 and 3000. The place pick at y = 1500 puts the chain's line
                // at that Y, as checked below.
                host.Queue(new PickedBox(P(-1000, -500), P(4000, 500)), P(1500, 1500));

                Assert.Equal(Result.Succeeded, host.Run(new CmdQuickLocate()));

                var dim = host.All<Dimension>().Single();
                Assert.Equal(Ids(pipe, duct, tray), Referenced(host, dim));
                Assert.Equal(Mm(1500), ((Line)dim.Curve).Origin.Y, 6);
                Assert.Empty(host.Messages);
            }
        }

        [Fact]
        public void InASectionALevelAndAFloorTurnTheChainVertical()
        {
            using (var host = new Host())
            {
                // A second level at 3000 mm, the same height as the floor built next.
                var level2 = host.Build(() => Level.Create(host.Doc, Mm(3000)));
                var outline = new CurveArray();
                // The floor is a 4000 mm square centred on the origin at 3000 mm.
                var corners = new[] { P(-2000, -2000, 3000), P(2000, -2000, 3000), P(2000, 2000, 3000), P(-2000, 2000, 3000) };
                for (int i = 0; i < 4; i++)
                    outline.Append(Line.CreateBound(corners[i], corners[(i + 1) % 4]));
                var floor = host.Build(() => host.Doc.Create.NewFloor(outline, host.Doc.GetElement(host.TypeOf<FloorType>()) as FloorType, level2, false));
                // The crop box is given in the section's own axes. After the transform below, the
                // view's right is model X, its up is model Z, and its view direction is -Y.
                var box = new BoundingBoxXYZ { Min = P(-10000, -1000, -10000), Max = P(10000, 10000, 10000) };
                var t = Transform.Identity;
                t.BasisX = XYZ.BasisX;
                t.BasisY = XYZ.BasisZ;
                t.BasisZ = -XYZ.BasisY;
                box.Transform = t;
                host.Doc.ActiveView = host.Build(() => ViewSection.CreateSection(host.Doc, host.TypeOf<ViewFamilyType>(v => v.ViewFamily == ViewFamily.Section), box));
                // The floor is seen in section: the user places the chain with a third pick.
                host.Queue(P(0, 0, -500), P(0, 0, 4000), P(3000, 0, 1500));

                Assert.Equal(Result.Succeeded, host.Run(new CmdQuickLocate()));

                var dim = host.All<Dimension>().Single();
                // Host.Level comes first only because it was created first; Referenced sorts by
                // id.
                Assert.Equal(Ids(host.Level, level2, floor), Referenced(host, dim));
                Assert.True(((Line)dim.Curve).Direction.IsAlmostEqualTo(XYZ.BasisZ) || ((Line)dim.Curve).Direction.IsAlmostEqualTo(-XYZ.BasisZ));
            }
        }

        // The host's steps to link a model: a pipe and a 400 mm duct saved as link.rvt, linked at
        // the origin and moved 10 m into place.
        private static (Pipe, Duct) LinkAModel(Host host)
        {
            Document model = host.App.NewProjectDocument(UnitSystem.Metric);
            // FirstElementId gives the first element of class T in the linked model, not in the
            // host.
            ElementId TypeIn<T>() => new FilteredElementCollector(model).OfClass(typeof(T)).FirstElementId();
            Pipe pipe;
            Duct duct;
            using (var t = new Transaction(model, "model"))
            {
                t.Start();
                ElementId level = Level.Create(model, 0).Id;
                pipe = Pipe.Create(model, TypeIn<PipingSystemType>(), TypeIn<PipeType>(), level, P(-8000, -3000, 2500), P(-8000, 3000, 2500));
                duct = Duct.Create(model, TypeIn<MechanicalSystemType>(), TypeIn<DuctType>(), level, P(-6500, -3000, 2800), P(-6500, 3000, 2800));
                t.Commit();
            }
            // The file is saved under a relative name, so every call writes the same link.rvt in
            // the working directory.
            model.SaveAs("link.rvt");
            host.Build(() =>
            {
                var link = RevitLinkInstance.Create(host.Doc, RevitLinkType.Create(host.Doc, new FilePath("link.rvt"), new RevitLinkOptions(false)).ElementId);
                ElementTransformUtils.MoveElement(host.Doc, link.Id, P(10000, 0));
                return link;
            });
            return (pipe, duct);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ElementsOfALinkedModelJoinTheChainAtTheirPlaceInTheHost(bool boxMode)
        {
            using (var host = new Host())
            {
                var pipe = host.Pipe(P(0, -3000, 2500), P(0, 3000, 2500));
                var (linkedPipe, linkedDuct) = LinkAModel(host);
                if (boxMode)
                {
                    host.Click<FormQuickLocate>(f => f.rdoPickBox.Checked = true);
                    host.Esc();
                    host.Queue(new PickedBox(P(-1000, -500), P(4500, 500)), P(1500, 1500));
                }
                else
                    host.Queue(P(-500, 0), P(4500, 0));

                Assert.Equal(Result.Succeeded, host.Run(new CmdQuickLocate()));

                var dim = host.All<Dimension>().Single();
                // Stable representations tell host references from linked ones. A host element's
                // string starts with its UniqueId, and a linked element's UniqueId follows a "/".
                var refs = dim.References.Cast<Reference>().Select(r => r.ConvertToStableRepresentation(host.Doc)).ToList();
                // Four references: the host pipe, the linked pipe, and the linked duct's two side
                // faces.
                Assert.Equal(4, refs.Count);
                Assert.Single(refs, r => r.StartsWith(pipe.UniqueId));
                Assert.Single(refs, r => r.EndsWith("/" + linkedPipe.UniqueId));
                Assert.Equal(2, refs.Count(r => r.Contains("/" + linkedDuct.UniqueId + ":")));
                // Along the chain: the duct's side faces a duct width apart, then the pipes' centres.
                Assert.Equal(new[] { 400.0, 1300, 2000 }, dim.Segments.Select(s => System.Math.Round(s.Value.Value * 304.8, 3)));
                Assert.Empty(host.Messages);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AnUnloadedLinkIsSkipped(bool boxMode)
        {
            using (var host = new Host())
            {
                var pipe1 = host.Pipe(P(0, -3000, 2500), P(0, 3000, 2500));
                var pipe2 = host.Pipe(P(1000, -3000, 2500), P(1000, 3000, 2500));
                LinkAModel(host);
                // Once the link type is unloaded, its pipe at 2000 mm and duct at 3500 mm, both
                // inside the line and the box, must not be found.
                host.All<RevitLinkType>().Single().Unload(null);
                if (boxMode)
                {
                    host.Click<FormQuickLocate>(f => f.rdoPickBox.Checked = true);
                    host.Esc();
                    host.Queue(new PickedBox(P(-1000, -500), P(4000, 500)), P(1500, 1500));
                }
                else
                    host.Queue(P(-500, 0), P(4000, 0));

                Assert.Equal(Result.Succeeded, host.Run(new CmdQuickLocate()));

                Assert.Equal(Ids(pipe1, pipe2), Referenced(host, host.All<Dimension>().Single()));
                Assert.Empty(host.Messages);
            }
        }

        [Fact]
        public void AnArcWallAtTheEndOfTheChainDoesNotStopIt()
        {
            using (var host = new Host())
            {
                // The line meets the arc wall at its start, where the add-in reads walls.
                host.Build(() => Wall.Create(host.Doc, Arc.Create(P(0, 1500), Mm(1500), -System.Math.PI / 2, System.Math.PI / 2, XYZ.BasisX, XYZ.BasisY), host.Level.Id, false));
                var pipe1 = host.Pipe(P(2000, -3000, 2500), P(2000, 3000, 2500));
                var pipe2 = host.Pipe(P(3000, -3000, 2500), P(3000, 3000, 2500));
                host.Queue(P(-500, 0), P(4000, 0));

                Assert.Equal(Result.Succeeded, host.Run(new CmdQuickLocate()));

                var dim = host.All<Dimension>().Single();
                // The arc wall is left out, and the two pipes beyond it still form the chain.
                Assert.Equal(Ids(pipe1, pipe2), Referenced(host, dim));
                Assert.Empty(host.Messages);
            }
        }

        [Fact]
        public void ALineThatCrossesNothingMakesNothingAndSaysSo()
        {
            using (var host = new Host())
            {
                host.Pipe(P(0, -3000, 2500), P(0, 3000, 2500));
                // The line from x = 5000 to 8000 mm misses the only pipe, at x = 0.
                host.Queue(P(5000, 0), P(8000, 0));

                Assert.Equal(Result.Succeeded, host.Run(new CmdQuickLocate()));

                Assert.Empty(host.All<Dimension>());
                Assert.Equal(new[] { "没有选中构件，请重新选择！" }, host.Messages);
            }
        }

        [Fact]
        public void A3DViewIsRefusedAndEscAtTheFirstPickMakesNothing()
        {
            using (var host = new Host())
            {
                host.Pipe(P(0, -3000, 2500), P(0, 3000, 2500));
                // Nothing is queued, which this test uses as Esc at the first pick. The command
                // still returns Succeeded, makes nothing and shows no message.
                Assert.Equal(Result.Succeeded, host.Run(new CmdQuickLocate()));
                Assert.Empty(host.All<Dimension>());
                Assert.Empty(host.Messages);

                host.Doc.ActiveView = host.Build(() => View3D.CreateIsometric(host.Doc, host.TypeOf<ViewFamilyType>(v => v.ViewFamily == ViewFamily.ThreeDimensional)));
                Assert.Equal(Result.Cancelled, host.Run(new CmdQuickLocate()));
                Assert.Single(host.Messages);
                // Prompts gathers across both runs. At most one prompt in all, the one the first
                // run's pick needed, means the refused run never asked for a pick.
                Assert.Empty(host.UiDoc.Selection.Prompts.Skip(1));
            }
        }
    }
}
