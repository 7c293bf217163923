// The host's part, as Revit plays it: a small stand-in model, the user's picks, someone who
// closes the message boxes; then each command's Execute, and what it made.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using WelviVio.HVAC;

static class Program
{
    /// <summary>
    /// TypeOf, All and P's callers work on this document, so Main assigns it before the first
    /// transaction.
    /// </summary>
    static Document doc;

    /// <summary>
    /// Takes millimetres and returns a point in feet, Revit's internal unit: P(6000, 0) gives X =
    /// 6000 / 304.8 ≈ 19.69 ft.
    /// </summary>
    static XYZ P(double x, double y, double z = 0) => new XYZ(x / 304.8, y / 304.8, z / 304.8);

    /// <summary>
    /// Returns the id of the first element of class T; it picks a default system or type for the
    /// pipes, duct and cable tray below.
    /// </summary>
    static ElementId TypeOf<T>() where T : Element => new FilteredElementCollector(doc).OfClass(typeof(T)).FirstElementId();

    /// <summary>
    /// Lists all elements of class T; it is used after each command to show what the command
    /// created.
    /// </summary>
    static List<T> All<T>() where T : Element => new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().ToList();

    static void Main()
    {
        var app = new Autodesk.Revit.ApplicationServices.Application();
        doc = app.NewProjectDocument(UnitSystem.Metric);
        var uidoc = new UIDocument(doc);
        var data = new ExternalCommandData(new UIApplication(app) { ActiveUIDocument = uidoc });
        using (var t = new Transaction(doc, "model"))
        {
            t.Start();
            var level = Level.Create(doc, 0);
            // The command code reads doc.ActiveView (its sketch plane, its directions and
            // view-scoped collectors), so a floor plan on the new level is made active first.
            doc.ActiveView = ViewPlan.Create(doc, new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().First(v => v.ViewFamily == ViewFamily.FloorPlan).Id, level.Id);
            // Walls at x = 0 and 6000 mm, a grid at x = 1000, pipes at 2000 and 2500, a duct at
            // 3500 and a cable tray at 5000 all run along Y. A line along y = 0 from x = -500 to
            // 6500 therefore crosses every one of them.
            Wall.Create(doc, Line.CreateBound(P(0, 0), P(0, 4000)), level.Id, false);
            Wall.Create(doc, Line.CreateBound(P(6000, 0), P(6000, -4000)), level.Id, false);
            Grid.Create(doc, Line.CreateBound(P(1000, -4000), P(1000, 4000)));
            Pipe.Create(doc, TypeOf<PipingSystemType>(), TypeOf<PipeType>(), level.Id, P(2000, -4000, 2500), P(2000, 4000, 2500));
            Pipe.Create(doc, TypeOf<PipingSystemType>(), TypeOf<PipeType>(), level.Id, P(2500, -4000, 2800), P(2500, 4000, 2800));
            Duct.Create(doc, TypeOf<MechanicalSystemType>(), TypeOf<DuctType>(), level.Id, P(3500, -4000, 2700), P(3500, 4000, 2700));
            CableTray.Create(doc, TypeOf<CableTrayType>(), P(5000, -4000, 2900), P(5000, 4000, 2900), level.Id);
            t.Commit();
        }

        // Revit's main window owns the commands' modeless forms.
        var mainWindow = new Form { Text = "Revit" };
        // Both commands' static handles point at this form, so CmdQuickLocate skips its fallback
        // to the process main window and MultipePipeForm can find its owner with
        // Control.FromHandle.
        CmdQuickLocate.hWndRevit = CmdMultipePipeDim._hWndRevit = new HYCodeBase.WinForm.WindowHandle(mainWindow.Handle);
        var messages = new List<string>();
        // Every 50 ms the tick closes any open form whose class is named MessageBoxForm, so a
        // modal box shown by a command returns instead of waiting for a click.
        var timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            // ToList copies the matches first, because closing a form removes it from
            // Application.OpenForms.
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                // The text is read by reflection from the private field msgbox_text; if the field
                // is absent, ?. yields null and a null entry is recorded.
                messages.Add(box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(box) as string);
                box.Close();
            }
        };
        timer.Start();

        // Quick locate: the user draws a line across the model, then presses Esc.
        uidoc.Selection.Picks.Enqueue(P(-500, 0));
        // FormQuickLocate starts in two-point mode, so the first round of Execute's loop uses
        // these two picks as the ends of the line.
        uidoc.Selection.Picks.Enqueue(P(6500, 0));
        string message = "";
        Console.WriteLine("CmdQuickLocate: " + new CmdQuickLocate().Execute(data, ref message, new ElementSet()));
        foreach (var dim in All<Dimension>())
        {
            // Segment values are in feet; multiplying by 304.8 and rounding prints whole
            // millimetres.
            Console.WriteLine("  dimension \"" + dim.DimensionType.Name + "\", segments (mm): "
                + string.Join(", ", dim.Segments.Select(s => Math.Round(s.Value.Value * 304.8))));
            foreach (Reference r in dim.References)
            {
                Element e = doc.GetElement(r.ElementId);
                Console.WriteLine("    " + e.GetType().Name + " " + e.Id + " " + r.ElementReferenceType);
            }
        }

        // Multi-pipe tag: its licence check refuses here, so it stops before any pick.
        int prompts = uidoc.Selection.Prompts.Count;
        Console.WriteLine("CmdMultipePipeDim: " + new CmdMultipePipeDim().Execute(data, ref message, new ElementSet()));
        // The prompt count taken before Execute is subtracted, so this shows only the picks this
        // command asked for.
        Console.WriteLine("  tags: " + All<IndependentTag>().Count + ", picks asked: " + (uidoc.Selection.Prompts.Count - prompts));
        // Pending window messages run once more, so the timer can close and record any box still
        // open before the messages are printed.
        Application.DoEvents();
        Console.WriteLine("Messages: " + (messages.Count == 0 ? "none" : string.Join(" | ", messages)));
        timer.Dispose();
    }
}
