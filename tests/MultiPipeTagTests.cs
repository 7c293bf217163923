/*
 * Tests the multi-pipe tagging command. Execute itself runs only to show that it stops at its
 * licence check. Every other test goes through Behind, which sets the command's private fields by
 * reflection and runs one pass of its tagging loop on a model of three pipes, a duct and a cable
 * tray. All five run along Y and cross y = 0 between x = 0 and 3000 mm. Picks and form settings
 * are arranged before each pass; afterwards the tests read the level texts written to shared
 * parameters, the tags made and their order, and the messages the host collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using WelviVio.Controls;
using WelviVio.HVAC;
using WelviVio.HVAC.MultipePipeDim;
using Xunit;
using static WelviVio.Tests.Host;

namespace WelviVio.Tests
{
    public class MultiPipeTagTests
    {
        /// <summary>
        /// CmdMultipePipeDim behind its licence check: the fields Execute sets after the check,
        /// set through reflection, and one pass of its loop, its steps called in Execute's order.
        /// </summary>
        private sealed class Behind
        {
            private readonly CmdMultipePipeDim cmd = new CmdMultipePipeDim();
            private readonly Host host;
            /// <summary>
            /// This is passed by ref to AddSharedParameters in the constructor and then to DrawTag
            /// on every pass, so each pass starts from whatever the earlier calls left in it.
            /// </summary>
            private MarkOperation markOperation = new MarkOperation();
            public readonly MultipePipeForm Form;

            /// <summary>
            /// Field order follows Execute after its check: the document, application and selection
            /// come first, then the work plane. AddSharedParameters follows and must succeed, then
            /// SetDictionary, and last the form, shown over the Revit window handle that Host gave
            /// the command.
            /// </summary>
            public Behind(Host host)
            {
                this.host = host;
                Set("document", host.Doc);
                Set("uiApp", host.Data.Application);
                Set("uidoc", host.UiDoc);
                Set("Selection", host.UiDoc.Selection);
                // A plan made by Host has no sketch plane of its own, so NewWorkPlane supplies
                // one; only its plane is kept, in workPlane.
                SketchPlane sketchPlane = host.Doc.ActiveView.SketchPlane ?? (SketchPlane)Call("NewWorkPlane", host.Doc);
                Set("workPlane", sketchPlane.GetPlane());
                Assert.True(cmd.AddSharedParameters(ref markOperation));
                Call("SetDictionary");
                Form = new MultipePipeForm(CmdMultipePipeDim._hWndRevit, host.Data);
                Form.Show(CmdMultipePipeDim._hWndRevit);
            }

            /// <summary>
            /// A renamed or removed field makes GetField return null, so the test fails with a
            /// NullReferenceException here rather than at compile time.
            /// </summary>
            private void Set(string field, object value) =>
                typeof(CmdMultipePipeDim).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(cmd, value);

            /// <summary>
            /// Public methods are matched too. An exception thrown inside the method reaches the
            /// test wrapped in a TargetInvocationException.
            /// </summary>
            private object Call(string method, params object[] args) =>
                typeof(CmdMultipePipeDim).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(cmd, args);

            /// <summary>One pass of Execute's loop, as Execute runs it.</summary>
            public void Pass()
            {
                Form.EscFlag = true;
                Form.SetFocusToRevit();
                List<Element> lstEle;
                // Pick mode asks for a selection through the GetCurves filter. An empty selection
                // shows the "none found" message and ends the pass before anything is written.
                if (Form.rdoSelect.Checked)
                {
                    IList<Reference> refElem = host.UiDoc.Selection.PickObjects(ObjectType.Element, new GetCurves(), "请选择管道");
                    if (refElem.Count < 1)
                    {
                        HYMessageBox.Information("未找到可标注的管线！");
                        return;
                    }
                    lstEle = refElem.Select(r => host.Doc.GetElement(r.ElementId)).ToList();
                }
                else
                {
                    lstEle = (List<Element>)Call("GetAllElementTwo", host.Doc);
                }
                var lstElement = new List<DimData>();
                XYZ pStartPoint = XYZ.Zero, pEndPoint = XYZ.Zero;
                // In two-point mode this takes the two line picks.
                // NoTagStyleOrNothingCrossedTagsNothingAndSaysSo shows that a line crossing
                // nothing makes it show the "none found" message and return false.
                if (!cmd.GetElementByTwoPoint(ref lstElement, ref pStartPoint, ref pEndPoint, lstEle, (Plane)Get("workPlane"), -1, Form))
                    return;
                MultipePipeDimData lst = Form.FormDataStruct;
                // With none of the three tag styles checked, the pass stops here, after the picks
                // but before any parameter is set or tag drawn.
                if (!lst.SystemType && !lst.PipeDiameter && !lst.Level)
                {
                    HYMessageBox.Show("至少要选择一种标注样式！");
                    return;
                }
                Call("SetDataStyle", lstElement, lst);
                // When the first element is a vertical pipe, the folded-leader style is switched
                // to the straight one for this pass only; the form keeps its own setting.
                if (lstElement.Count > 0 && lstElement[0].VercialPipe && lst.LineType == "带折线标注")
                    lst.LineType = "不带折线标注";
                // The arguments go in an array because Invoke writes ref and out parameters back
                // into it, so the sixth slot can be read after the call; it must come back false.
                var args = new object[] { markOperation, lstElement, pStartPoint, pEndPoint, lst, false, null, new XYZ() };
                Assert.True((bool)Call("DrawTag", args));
                Assert.False((bool)args[5]);
            }

            private object Get(string field) =>
                typeof(CmdMultipePipeDim).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cmd);
        }

        /// <summary>
        /// Gives null when the element has no parameter of that name or the parameter holds no
        /// string, which lets tests assert that nothing was written.
        /// </summary>
        private static string Text(Element e, string name) => e.LookupParameter(name)?.AsString();

        /// <summary>
        /// Tags are sorted by id so the list shows the order they were made in, relying on ids
        /// growing with each new element.
        /// </summary>
        private static List<ElementId> Tagged(Host host) =>
            host.All<IndependentTag>().OrderBy(t => t.Id.IntegerValue).Select(t => t.TaggedLocalElementId).ToList();

        /// <summary>
        /// All five runs stretch from y = -3000 to 3000 mm and sit at x = 0, 500, 1000, 2000 and
        /// 3000 mm. Their heights are 2500, 2800, 3100, 2700 and 2900 mm. The pipe at 500 mm
        /// carries 50 mm of insulation.
        /// </summary>
        private static (Host host, Pipe low, Pipe insulated, Pipe high, Duct duct, CableTray tray) Model()
        {
            var host = new Host();
            var low = host.Pipe(P(0, -3000, 2500), P(0, 3000, 2500));
            var insulated = host.Pipe(P(500, -3000, 2800), P(500, 3000, 2800));
            host.Build(() => insulated.get_Parameter(BuiltInParameter.RBS_INSULATION_THICKNESS).Set(Mm(50)));
            var high = host.Pipe(P(1000, -3000, 3100), P(1000, 3000, 3100));
            var duct = host.Duct(P(2000, -3000, 2700), P(2000, 3000, 2700));
            var tray = host.Tray(P(3000, -3000, 2900), P(3000, 3000, 2900));
            return (host, low, insulated, high, duct, tray);
        }

        [Fact]
        public void ExecuteStopsAtTheLicenceCheck()
        {
            using (var host = Model().host)
            {
                // The licence check fails before any prompt or model change, so no tag exists and
                // no pick was asked for.
                Assert.Equal(Result.Failed, host.Run(new CmdMultipePipeDim()));
                Assert.Empty(host.All<IndependentTag>());
                Assert.Empty(host.UiDoc.Selection.Prompts);
            }
        }

        [Fact]
        public void TwoPointLineWritesTheLevelTextsAndTagsEachCrossedElementInOrder()
        {
            var (host, low, insulated, high, duct, tray) = Model();
            using (host)
            {
                var behind = new Behind(host);
                // Index 1 is the level type whose text names the upper pipe-bottom parameter
                // written below.
                behind.Form.cmbPipeLevelType.SelectedIndex = 1;
                Assert.Contains("上层管底", behind.Form.cmbPipeLevelType.Text);
                // The line runs at y = 0 from x = 3500 to -1000 mm, so it crosses all five runs
                // and ends past the low pipe at x = 0.
                host.Queue(P(3500, 0), P(-1000, 0));

                behind.Pass();

                // Levels are written in metres to four places, so 2500 mm gives "2.5000". The
                // insulated pipe's two texts, 2.8250 and 2.7750, lie 25 mm either side of its 2800
                // mm height.
                Assert.Equal("2.5000", Text(low, "上层管底"));
                Assert.Equal("2.8250", Text(insulated, "上层管底"));
                Assert.Equal("2.7750", Text(insulated, "下层管底"));
                Assert.Equal("H(+)", Text(low, "标高前缀"));
                Assert.Equal("PVC", Text(low, "管段材质"));
                Assert.Equal("FG", Text(duct, "管段类型标记"));
                Assert.Equal("H(+)", Text(tray, "标高前缀"));
                // The leader runs from the line's end: the element nearest it is tagged first.
                Assert.Equal(Ids(low, insulated, high, duct, tray), Tagged(host));
                Assert.Empty(host.Messages);
                // The document is no longer modifiable, which shows that every transaction the
                // pass opened was closed.
                Assert.False(host.Doc.IsModifiable);
            }
        }

        private static List<ElementId> Ids(params Element[] elements) => elements.Select(e => e.Id).ToList();

        [Fact]
        public void GetCurvesLetsOnlyPipesDuctsAndCableTraysBePicked()
        {
            var (host, low, _, _, duct, tray) = Model();
            using (host)
            {
                var wall = host.Wall(P(0, 0), P(3000, 0));
                var filter = new GetCurves();
                Assert.True(filter.AllowElement(low) && filter.AllowElement(duct) && filter.AllowElement(tray));
                Assert.False(filter.AllowElement(wall));
                // Only whole elements can be picked; a reference to one is refused.
                Assert.False(filter.AllowReference(new Reference(low), XYZ.Zero));
            }
        }

        [Fact]
        public void PickModeTagsThePickedElementsOnly()
        {
            var (host, low, insulated, high, duct, tray) = Model();
            using (host)
            {
                var wall = host.Wall(P(0, 2000), P(3000, 2000));
                var behind = new Behind(host);
                behind.Form.rdoSelect.Checked = true;
                // The three elements form one queued pick, the selection; the point is the next
                // pick. The wall is among the selected elements but is not tagged.
                host.Queue(new Element[] { insulated, duct, wall }, P(4000, 1000));

                behind.Pass();

                Assert.Equal(new HashSet<ElementId>(Ids(insulated, duct)), new HashSet<ElementId>(Tagged(host)));
                // The low pipe was not selected, so none of its parameters were written.
                Assert.Null(Text(low, "标高前缀"));
            }
        }

        [Fact]
        public void TheStraightLeaderStyleDrawsItsLinesAndDropsThePreview()
        {
            var (host, low, insulated, high, duct, tray) = Model();
            using (host)
            {
                var behind = new Behind(host);
                behind.Form.cmbLineType.Text = "不带折线标注";
                // The line is drawn the other way round, from x = -1000 to 3500 mm. The
                // straight-leader style asks for one more pick, the third point, for where the
                // level text goes.
                host.Queue(P(-1000, 0), P(3500, 0), P(5000, 2000));

                behind.Pass();

                Assert.Equal(5, host.All<IndependentTag>().Count);
                Assert.Equal(3, host.UiDoc.Selection.Prompts.Count);
                Assert.Equal("指定标高值位置", host.UiDoc.Selection.Prompts[2]);
                Assert.NotEmpty(host.All<DetailCurve>());
            }
        }

        [Fact]
        public void NoTagStyleOrNothingCrossedTagsNothingAndSaysSo()
        {
            var (host, low, _, _, _, _) = Model();
            using (host)
            {
                var behind = new Behind(host);
                // The line from x = 5000 to 8000 mm lies beyond the tray at 3000, so the first
                // pass finds nothing and says so.
                host.Queue(P(5000, 0), P(8000, 0));
                behind.Pass();
                // The second line crosses everything, but with all three styles cleared it stops
                // at the style check.
                behind.Form.chkSystemType.Checked = behind.Form.chkPipeDiameter.Checked = behind.Form.chkLevel.Checked = false;
                host.Queue(P(-1000, 0), P(3500, 0));
                behind.Pass();

                // One message from each pass, in pass order, and neither pass made a tag or wrote
                // a level text.
                Assert.Equal(new[] { "未找到可标注的管线！", "至少要选择一种标注样式！" }, host.Messages);
                Assert.Empty(host.All<IndependentTag>());
                Assert.Null(Text(low, "标高前缀"));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void EscAtTheSecondPointTagsNothing(bool pickMode)
        {
            var (host, low, insulated, _, duct, _) = Model();
            using (host)
            {
                var behind = new Behind(host);
                // Only the first pick is queued in each mode, the selection or the first point.
                // The second pick finds the queue empty, which this test uses as the user pressing
                // Esc.
                behind.Form.rdoSelect.Checked = pickMode;
                if (pickMode)
                    host.Queue((object)new Element[] { insulated, duct });
                else
                    host.Queue(P(3500, 0));

                behind.Pass();

                Assert.Empty(host.All<IndependentTag>());
                Assert.Null(Text(low, "标高前缀"));
                Assert.Null(Text(insulated, "标高前缀"));
            }
        }

        [Fact]
        public void A3DViewIsNotAllowed()
        {
            using (var host = new Host())
            {
                host.Doc.ActiveView = host.Build(() => View3D.CreateIsometric(host.Doc, host.TypeOf<ViewFamilyType>(v => v.ViewFamily == ViewFamily.ThreeDimensional)));
                // GetAllViewType is the command's list of views it allows. With it, ViewCheck
                // refuses the 3D view and shows exactly one message.
                var allowed = (List<ViewType>)typeof(CmdMultipePipeDim).GetMethod("GetAllViewType", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new CmdMultipePipeDim(), null);
                Assert.False(WelviVio.Revit.HYRevitTools.ViewCheck(host.UiDoc, allowed, false));
                Assert.Single(host.Messages);
            }
        }
    }
}
