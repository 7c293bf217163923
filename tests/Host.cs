/*
 * Builds the fixture each test starts from: a new metric project with a level at zero and a floor
 * plan on it as the active view, plus an ExternalCommandData that wraps them. Helper methods model
 * pipes, ducts, trays, walls and grids, each in its own committed transaction. Before a command
 * runs, picks, form clicks and Esc presses are queued on the document's selection in the order the
 * command will ask for them. A WinForms timer closes each message box as it appears and keeps its
 * text in Messages, so no command waits on a dialog. Parallel tests are turned off because open
 * forms and the commands' static window handles are shared across tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelviVio.Tests
{
    /// <summary>
    /// The host's part in a test: a small stand-in model, the user's queued picks, and someone at
    /// the screen who closes each message box and remembers its text.
    /// </summary>
    public sealed class Host : IDisposable
    {
        public readonly Application App = new Application();
        public readonly Document Doc;
        public readonly UIDocument UiDoc;
        public readonly ExternalCommandData Data;
        public readonly Level Level;
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// A WinForms timer ticks on the thread's message loop, and a modal message box pumps that
        /// loop, so every 50 ms the box gets closed while the command is still inside its Show
        /// call.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 50 };

        // Revit's main window, the owner of the commands' modeless forms.
        private static readonly Form mainWindow = new Form { Text = "Revit" };

        /// <summary>
        /// The level is built before the plan because the plan needs its id. Both commands' static
        /// handles are reset to the one shared main window on every new Host.
        /// </summary>
        public Host()
        {
            Doc = App.NewProjectDocument(UnitSystem.Metric);
            UiDoc = new UIDocument(Doc);
            Data = new ExternalCommandData(new UIApplication(App) { ActiveUIDocument = UiDoc });
            Level = Build(() => Level.Create(Doc, 0));
            Doc.ActiveView = Build(() => ViewPlan.Create(Doc, TypeOf<ViewFamilyType>(t => t.ViewFamily == ViewFamily.FloorPlan), Level.Id));
            var handle = new HYCodeBase.WinForm.WindowHandle(mainWindow.Handle);
            HVAC.CmdQuickLocate.hWndRevit = handle;
            HVAC.CmdMultipePipeDim._hWndRevit = handle;
            timer.Tick += (s, e) => CloseMessageBoxes();
            timer.Start();
        }

        /// <summary>
        /// Revit's internal length unit is the foot, at 304.8 mm per foot; for example, 3000 mm
        /// gives 3000 / 304.8 ≈ 9.8425 feet. P converts each coordinate the same way, with z
        /// defaulting to 0.
        /// </summary>
        public static double Mm(double mm) => mm / 304.8;
        public static XYZ P(double x, double y, double z = 0) => new XYZ(Mm(x), Mm(y), Mm(z));

        /// <summary>
        /// If make throws, the using block disposes the transaction without committing it, and the
        /// exception passes on to the test.
        /// </summary>
        public T Build<T>(Func<T> make)
        {
            using (var t = new Transaction(Doc, "model"))
            {
                t.Start();
                T result = make();
                t.Commit();
                return result;
            }
        }

        /// <summary>
        /// Returns the first element of class T that passes which, or the first of any when which
        /// is null. First throws if none matches.
        /// </summary>
        public ElementId TypeOf<T>(Func<T, bool> which = null) where T : Element =>
            new FilteredElementCollector(Doc).OfClass(typeof(T)).Cast<T>().First(which ?? (t => true)).Id;

        public Pipe Pipe(XYZ a, XYZ b) => Build(() => Autodesk.Revit.DB.Plumbing.Pipe.Create(Doc, TypeOf<PipingSystemType>(), TypeOf<PipeType>(), Level.Id, a, b));
        public Duct Duct(XYZ a, XYZ b) => Build(() => Autodesk.Revit.DB.Mechanical.Duct.Create(Doc, TypeOf<MechanicalSystemType>(), TypeOf<DuctType>(), Level.Id, a, b));
        public CableTray Tray(XYZ a, XYZ b) => Build(() => CableTray.Create(Doc, TypeOf<CableTrayType>(), a, b, Level.Id));
        public Wall Wall(XYZ a, XYZ b) => Build(() => Autodesk.Revit.DB.Wall.Create(Doc, Line.CreateBound(a, b), Level.Id, false));
        public Grid Grid(XYZ a, XYZ b) => Build(() => Autodesk.Revit.DB.Grid.Create(Doc, Line.CreateBound(a, b)));

        /// <summary>Queues the user's answers for the next picks, in order.</summary>
        public void Queue(params object[] picks)
        {
            foreach (var p in picks)
                UiDoc.Selection.Picks.Enqueue(p);
        }

        /// <summary>Queues a click on the open form of type T.</summary>
        public void Click<T>(Action<T> click) where T : Form =>
            Queue((Action)(() => click(System.Windows.Forms.Application.OpenForms.OfType<T>().Single())));

        /// <summary>The user presses Esc at the next pick.</summary>
        public void Esc() => Queue(new Autodesk.Revit.Exceptions.OperationCanceledException("Esc"));

        /// <summary>
        /// The message the command writes back is dropped, and it gets an empty element set; tests
        /// read results from the model and from Messages instead.
        /// </summary>
        public Result Run(IExternalCommand command)
        {
            string message = "";
            return command.Execute(Data, ref message, new ElementSet());
        }

        public List<T> All<T>() where T : Element => new FilteredElementCollector(Doc).OfClass(typeof(T)).Cast<T>().ToList();

        /// <summary>
        /// The snapshot taken with ToList is needed because closing a form removes it from
        /// OpenForms while the loop runs. Boxes are recognised by their type name. Their text is
        /// read from the private msgbox_text field, and the caption is used when that field is
        /// missing or holds no string.
        /// </summary>
        private void CloseMessageBoxes()
        {
            foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
            {
                if (form.GetType().Name != "MessageBoxForm")
                    continue;
                var text = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                Messages.Add(text?.GetValue(form) as string ?? form.Text);
                form.Close();
            }
        }

        /// <summary>
        /// The timer is stopped first so it cannot tick while forms are closing. Every form still
        /// open, including a command's modeless form, is closed so the next test starts with none.
        /// </summary>
        public void Dispose()
        {
            timer.Dispose();
            foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                form.Close();
        }
    }
}
