/*
 * Runs an interactive Revit command that labels a group of pipes, ducts or cable trays with one
 * multi-line tag, and repeats until a cancel or an error ends it. Execute checks authorization and
 * the view type, hooks a failures handler, makes sure the active view has a sketch plane, loads
 * shared parameters and the font and arrow lists, and then shows a modeless options form. On each
 * pass, candidate elements (picked, or all in the view) and two points go to GetElementByTwoPoint,
 * which returns DimData records for the elements the pick line meets, sorted by distance from the
 * second point. SetDataStyle then writes level, material and prefix text into the elements'
 * parameters in one transaction, and DrawTag draws the tag in a second transaction. The fields
 * carry the document, selection and projection plane between these steps, and elementSet holds
 * temporary detail curves from DrawDetailLines until DeleteDetailCurve removes them.
 */
using Assist;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using WelviVio.Controls;
using WelviVio.HVAC.DuctSideAirVent;
using WelviVio.HVAC.LevelIndependentTag;
using WelviVio.HVAC.MultipePipeDim;
using WelviVio.Revit;
using HYCodeBase.WinForm;
using HYRevitCode;
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.Windows.Forms;
using Transfer.Utils;
using PlumbingPipe = Autodesk.Revit.DB.Plumbing.Pipe;
using MechanicalDuct = Autodesk.Revit.DB.Mechanical.Duct;
using ElectricalCableTray = Autodesk.Revit.DB.Electrical.CableTray;
using System.Linq;

namespace WelviVio.HVAC
{
    /// <summary>
    /// Manual transaction mode means every model change below opens and closes its own Transaction.
    /// So values committed by SetDataStyle stay in the model even when the later DrawTag
    /// transaction is rolled back.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class CmdMultipePipeDim : IExternalCommand
    {
        /// <summary>
        /// Static, so the Revit main window handle found on the first run is reused as the owner of
        /// the options form by every later run in the same session.
        /// </summary>
        public static WindowHandle _hWndRevit = null;
        Document document;
        UIApplication uiApp;
        UIDocument uidoc;
        Selection Selection;
        /// <summary>
        /// Plane onto which every picked point and element axis is projected; it is set once per
        /// run from the active view's sketch plane and is not changed afterwards.
        /// </summary>
        Plane workPlane;
        /// <summary>
        /// Holds the temporary detail curves created by DrawDetailLines; DeleteDetailCurve deletes
        /// them and empties the set after each tag attempt.
        /// </summary>
        ElementSet elementSet = new ElementSet();
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            bool isOk = false;
            // The product test chooses a branch, and in either branch the SPRINKLER_TOOLS module
            // check decides whether the command goes on; a failed check returns Failed before
            // anything is read or changed.
            if (LIB.Product.IsMEIPRO())
            {
                isOk = LIB.EMIAutorizeCheck.IsEmiAuthorizeOk(LIB.EMIModuleType.SPRINKLER_TOOLS);
            }
            else
            {
                isOk = LIB.EMIAutorizeCheck.IsEmiAuthorizeOk(LIB.EMIModuleType.SPRINKLER_TOOLS);
            }

            if (!isOk)
                return Result.Failed;

            // The document, UI objects and selection are kept in fields because the helper methods
            // below read them from there instead of taking them as arguments.
            document = commandData.Application.ActiveUIDocument.Document;
            uiApp = commandData.Application;
            uidoc = commandData.Application.ActiveUIDocument;
            Selection = uiApp.ActiveUIDocument.Selection;
            // Only the view types listed by GetAllViewType are accepted; in any other view the
            // command returns Cancelled before any transaction is opened.
            List<ViewType> lstViewType = GetAllViewType();
            //检测当前视图
            if (!HYRevitTools.ViewCheck(uidoc, lstViewType, false))
                return Result.Cancelled;
            // Looked up only while the static field is still null, so the first run in a session
            // sets it.
            if (_hWndRevit == null)
                _hWndRevit = new WindowHandle(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);//获取Revit主窗体


            // 注册失败处理器
            HideWarningKit warningKit = new HideWarningKit(new List<string> { "多管标注" });
            // The handler is added on every run and removed when the command ends.
            commandData.Application.Application.FailuresProcessing += new EventHandler<FailuresProcessingEventArgs>(warningKit.OnFailuresProcessing);
            //获取工作平面
            SketchPlane sketchPlane = document.ActiveView.SketchPlane;
            // A view without a sketch plane gets one built from its view direction and origin;
            // NewWorkPlane stores it on the view, so later runs find it there.
            if (sketchPlane == null)
            {
                sketchPlane = NewWorkPlane(document);
            }
            // GetPlane gives the plane that all later projections use for the whole run.
            workPlane = sketchPlane.GetPlane();

            MarkOperation markOperation = new MarkOperation();
            //加载所有共享参数
            AddSharedParameters(ref markOperation);
            // Fills the static font and arrow lists before the form is created.
            SetDictionary();
            int nMark = -1;
            MultipePipeForm multipeForm = new MultipePipeForm(_hWndRevit, commandData);
            // Shown modeless with Revit as owner, so Revit picks can run while the form stays
            // open; it is closed on both exits below.
            multipeForm.Show(_hWndRevit);
            XYZ pStartPoint = XYZ.Zero;//开始点
            XYZ pEndPoint = XYZ.Zero;
            IList<Reference> refElem = new List<Reference>();
            int count = 0;
            Selection selection = null;//选中对象
            // Each pass tags one group of elements. The loop ends only through a cancel while
            // EscFlag is true, which returns Succeeded, or through an unexpected exception, which
            // leads to Failed.
            while (true)
            {
                // Reset to true on every pass; the cancel handler below ends the command only if
                // the flag is still true when the cancel arrives, and otherwise the cancel just
                // starts the next pass.
                multipeForm.EscFlag = true;
                multipeForm.SetFocusToRevit();//获取Revit窗体焦点
                List<Element> lstEle = new List<Element>();
                List<DimData> lstElement = new List<DimData>();//与视图平行的元素
                EntQuickSel entQuickSel = null;
                HYLine bShowLine = null;
                XYZ basePoint = new XYZ();
                try
                {
                    selection = uidoc.Selection;
                    // From the second pass on, the previous selection is cleared before new picks
                    // begin.
                    if (count != 0)
                    {
                        RevitVersionFuncs.ClearSelection(selection);
                        lstEle.Clear();
                        lstElement.Clear();
                    }
                    count++;
                    MultipePipeDimData formData = null;
                    // Checked means pick mode: the user picks elements through the GetCurves
                    // filter. Otherwise every pipe, duct and cable tray in the active view is a
                    // candidate, and the two points decide which are tagged.
                    if (multipeForm.rdoSelect.Checked) //选择对象
                    {
                        entQuickSel = new EntQuickSel();
                        ISelectionFilter selFilter = new GetCurves();//选择管线
                        // A cancel during this pick throws OperationCanceledException, which the
                        // handler below receives.
                        refElem = selection.PickObjects(ObjectType.Element, selFilter, "请选择管道");
                        // An empty pick shows a message and starts the next pass.
                        if (refElem.Count < 1)
                        {
                            HYMessageBox.Information("未找到可标注的管线！");
                            continue;
                        }
                        // Picked references become elements in pick order, and that order decides
                        // which element gives the start point later.
                        foreach (Reference refe in refElem)
                        {
                            lstEle.Add(document.GetElement(refe.ElementId));
                        }
                    }
                    else
                    {
                        lstEle = GetAllElementTwo(document);
                    }
                    // Returns false when a second-point pick is cancelled or nothing lies on the
                    // pick line; the next pass then begins.
                    if (!GetElementByTwoPoint(ref lstElement, ref pStartPoint, ref pEndPoint, lstEle, workPlane, nMark, multipeForm))
                        continue;
                    // The form settings are read after the points are picked, so changes made on
                    // the form while picking are used.
                    formData = multipeForm.FormDataStruct;
                    // With none of system type, diameter and level chosen, the pass is dropped
                    // before any parameter is written.
                    if (!formData.SystemType && !formData.PipeDiameter && !formData.Level)
                    {
                        HYMessageBox.Show("至少要选择一种标注样式！");
                        continue;
                    }
                    //设置标注样式
                    SetDataStyle(lstElement, formData);
                    // When the first record is a cross-section element (VercialPipe), the fold
                    // style is switched to the plain style for this draw. The block after the
                    // tagFailed check switches it back only when the tag succeeded.
                    if (lstElement.Count > 0 && lstElement[0].VercialPipe && formData.LineType == "带折线标注")
                    {
                        formData.LineType = "不带折线标注";
                    }
                    bool tagFailed = false;
                    // DrawTag returns false after an exception, having already deleted its
                    // temporary curves and rolled back its transaction.
                    if (!DrawTag(ref markOperation, lstElement, pStartPoint, pEndPoint, formData, ref tagFailed, bShowLine, basePoint))
                    {
                        continue;
                    }
                    // tagFailed is set when SetDuctsTag fails; the transaction was rolled back and
                    // the loop asks for a new selection.
                    if (tagFailed)
                        continue;
                    //还原
                    if (lstElement.Count > 0 && lstElement[0].VercialPipe && formData.LineType == "不带折线标注")
                    {
                        formData.LineType = "带折线标注";
                    }
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    // A cancel from the element pick, from the first point in two-point mode, or
                    // from a point pick inside DrawTag's try lands here. With EscFlag still set,
                    // the form is closed, the handler removed, and the command ends as Succeeded.
                    if (multipeForm.EscFlag)
                    {
                        multipeForm.Close();
                        commandData.Application.Application.FailuresProcessing -= new EventHandler<FailuresProcessingEventArgs>(warningKit.OnFailuresProcessing);
                        return Result.Succeeded;
                    }
                    continue;
                }
                catch (Exception ex)
                {
                    // Any other error puts its text into message and leaves the loop.
                    message = ex.Message;
                    break;
                }
                finally
                {
                    // Runs after every pass, including the continue paths, so no selection is left
                    // over and the hook started in pick mode is stopped.
                    if (selection != null)
                    {
                        RevitVersionFuncs.ClearSelection(selection);
                    }
                    if (entQuickSel != null)
                    {
                        entQuickSel.HookStop();
                    }
                }
            }

            // Only an unexpected error leaves the loop: the form is closed and the command fails
            // with the error's message.
            multipeForm.Close();
            commandData.Application.Application.FailuresProcessing -= new EventHandler<FailuresProcessingEventArgs>(warningKit.OnFailuresProcessing);
            return Result.Failed;
        }
        /// <summary>
        /// 设置标注样式
        /// </summary>
        /// <param name="elems"></param>
        /// <param name="ipSets"></param>
        private void SetDataStyle(List<DimData> elems, MultipePipeDimData ipSets)
        {
            //绘制的图元字体设置
            Transaction trans = new Transaction(document, "多管标注");
            // All style writes share one transaction that commits after the last element; an
            // exception on any element rolls back the writes for all of them.
            try
            {
                trans.Start();
                // Each record is handled by its element class; an element of none of the three
                // classes gets nothing written.
                foreach (DimData dimdata in elems)
                {
                    Element elem = dimdata.Element;
                    //标高
                    double b_level = 0.0;
                    double ceng = 0.0;
                    double ngceng = 0.0;
                    if (elem is PlumbingPipe)
                    {
                        double tuoWenCeng = 0;
                        // Insulation thickness stays 0 when the parameter is absent.
                        Parameter insulationParam = elem.get_Parameter(BuiltInParameter.RBS_INSULATION_THICKNESS);
                        if (insulationParam != null)
                        {
                            tuoWenCeng = insulationParam.AsDouble();
                        }
                        Parameter para1 = elem.get_Parameter(BuiltInParameter.RBS_START_OFFSET_PARAM);
                        b_level = para1.AsDouble();
                        // The start offset is rounded to four decimals through its text form; for
                        // example 2.345678 becomes 2.3457.
                        Double.TryParse(b_level.ToString("f4"), out b_level);
                        if (para1 != null)
                        {
                            // The upper and lower values are the start offset plus and minus half
                            // the insulation thickness, passed through FeetToMM, divided by 1000
                            // and written as text with four decimals. With no insulation, both
                            // values are the same.
                            ceng = Common.FeetToMM(para1.AsDouble() + tuoWenCeng / 2) / 1000;//上中心线标高，有保温层的管道的保温层中心
                            ngceng = Common.FeetToMM(para1.AsDouble() - tuoWenCeng / 2) / 1000;//下中心标高
                            string strceng = ceng.ToString("f4");//上标高文本值
                            string strNgceng = ngceng.ToString("f4");//下标高文本值

                            // The shared parameter with this GUID receives the upper value; an
                            // element without that parameter is skipped without error. The next
                            // GUID takes the lower value in the same way.
                            Guid upperBottomGuid = new Guid("9A76A8B1-C360-48D9-9062-AA31260D1104");//上层管底
                            para1 = elem.get_Parameter(upperBottomGuid);
                            if (para1 != null) para1.Set(strceng);

                            Guid lowerBottomGuid = new Guid("0ec71cb9-553f-41ec-a316-5483baae77a7");//下层管底
                            para1 = elem.get_Parameter(lowerBottomGuid);
                            if (para1 != null) para1.Set(strNgceng);
                        }

                        // The material prefix comes from the pipe type name through
                        // GetMaterialPrefix and is written to the shared parameter with this GUID.
                        string materialstr = GetMaterialPrefix((elem as PlumbingPipe));
                        Guid material = new Guid("A2E0F9E0-4416-4315-BAFF-AC9D78D931F4");//管段材质
                        para1 = elem.get_Parameter(material);
                        if (para1 != null) para1.Set(materialstr);
                        // The pipe level setting chooses which value decides the sign: the upper
                        // or lower value when the setting text names one of them, and otherwise
                        // the rounded start offset.
                        if (ipSets.PipeLevelType.Contains("上层管底"))
                            b_level = ceng;
                        else if (ipSets.PipeLevelType.Contains("下层管底"))
                            b_level = ngceng;
                    }
                    else if (elem is MechanicalDuct)
                    {
                        // Ducts take their type mark from the stored duct mark setting, while
                        // cable trays below take the level prefix chosen on the form.
                        string prefix = new UserSetting().GetDuctMarkSetting().DuctPrefix;
                        Parameter par = elem.GetParameters("管段类型标记").FirstOrDefault();
                        if (par != null)
                        {
                            par.Set(prefix);
                        }
                        // For ducts and cable trays, the upper and lower values are read from
                        // parameters with those names, with the start offset as the default
                        // choice. A missing parameter leaves b_level at 0, which then counts as
                        // zero level.
                        if (ipSets.DuctLevelType.Contains("上层管底"))
                        {
                            Parameter para1 = elem.GetParameters("上层管底").FirstOrDefault();
                            if (para1 != null)
                            {
                                b_level = para1.AsDouble();
                            }


                        }
                        else if (ipSets.DuctLevelType.Contains("下层管底"))
                        {
                            Parameter para1 = elem.GetParameters("下层管底").FirstOrDefault();
                            if (para1 != null)
                            {
                                b_level = para1.AsDouble();
                            }
                        }
                        else
                        {
                            Parameter para1 = elem.get_Parameter(BuiltInParameter.RBS_START_OFFSET_PARAM);
                            if (para1 != null)
                            {
                                b_level = para1.AsDouble();
                            }
                        }
                    }
                    else if (elem is ElectricalCableTray)
                    {
                        string prefix = ipSets.CableTrayLevelPrefix;
                        Parameter par = elem.GetParameters("管段类型标记").FirstOrDefault();
                        if (par != null)
                        {
                            par.Set(prefix);
                        }
                        if (ipSets.CableTrayLevelType.Contains("上层管底"))
                        {
                            Parameter para1 = elem.GetParameters("上层管底").FirstOrDefault();
                            if (para1 != null)
                            {
                                b_level = para1.AsDouble();
                            }
                        }
                        else if (ipSets.CableTrayLevelType.Contains("下层管底"))
                        {
                            Parameter para1 = elem.GetParameters("下层管底").FirstOrDefault();
                            if (para1 != null)
                            {
                                b_level = para1.AsDouble();
                            }
                        }
                        else
                        {
                            Parameter para1 = elem.get_Parameter(BuiltInParameter.RBS_START_OFFSET_PARAM);
                            if (para1 != null)
                            {
                                b_level = para1.AsDouble();
                            }
                        }
                    }


                    //标高
                    Guid guid = new Guid("8367FADB-59F3-4852-AB2C-C094F9B625D9");
                    // Level text goes to the shared parameter with this GUID; elements without it
                    // get no level text.
                    Parameter para = elem.get_Parameter(guid);
                    if (para != null)
                    {
                        string b_levelStr = "";
                        // With ChkLevelShow on, a positive b_level adds (+) and a zero one adds
                        // (±), within Geometry's tolerance; a negative one adds nothing. For
                        // example, prefix "A" with b_level 0 gives "A(±)".
                        if (ipSets.ChkLevelShow)
                        {
                            if (Geometry.LessThan(0, b_level))
                            {
                                b_levelStr = "(+)";
                            }
                            else if (Geometry.IsEqual(b_level, 0))
                            {
                                b_levelStr = "(±)";
                            }
                        }
                        if (elem is PlumbingPipe)
                        {
                            // Choosing the <无> entry clears the level text, sign mark included;
                            // the duct and cable tray branches work the same way with their own
                            // prefixes.
                            if (ipSets.PipeLevelPrefix == "<无>")
                                para.Set("");
                            else
                                para.Set(ipSets.PipeLevelPrefix + b_levelStr);
                        }
                        else if (elem is MechanicalDuct)
                        {
                            if (ipSets.DuctLevelPrefix == "<无>")
                                para.Set("");
                            else
                                para.Set(ipSets.DuctLevelPrefix + b_levelStr);
                        }
                        else if (elem is ElectricalCableTray)
                        {
                            if (ipSets.CableTrayLevelPrefix == "<无>")
                                para.Set("");
                            else
                                para.Set(ipSets.CableTrayLevelPrefix + b_levelStr);
                        }

                    }

                }
                trans.Commit();
            }
            catch
            {
                // The style values are rolled back and the error goes on to the caller, so no tag
                // is drawn with stale text.
                trans.RollBack();
                throw;
            }
        }

        /// <summary>
        /// 判断材质数组
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private string GetMaterialPrefix(PlumbingPipe e)
        {
            // Starts from "PVC" when no setting matches. Otherwise the first setting, in stored
            // order, whose material name occurs in the pipe type name wins, so for a type name
            // that holds two material names the earlier setting decides.
            UserSetting userSetting = new UserSetting();
            List<PrefixSetting> prefixsettings = userSetting.GetAllPrefixSetting();
            string prefix = "PVC";
            string typeName = GetPipeTypeName(e);
            foreach (PrefixSetting set in prefixsettings)
            {
                // String.Contains compares ordinally and is case-sensitive, so the material name
                // must appear exactly as stored.
                if (typeName.Contains(set.MaterialName))
                {
                    prefix = set.PrefixValue;
                    break;
                }
            }
            return prefix;
        }
        /// <summary>
        /// 获得管道类型
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private string GetPipeTypeName(PlumbingPipe e)
        {
            // The type name is the text that GetMaterialPrefix searches for material names.
            return e.PipeType.Name;
        }
        /// <summary>
        /// 绘制标注
        /// </summary>
        /// <param name="markOperation"></param>
        /// <param name="lstElement"></param>
        /// <param name="pSelStart"></param>
        /// <param name="p1"></param>
        /// <param name="multilayer">多层标注参数值</param>
        /// <param name="tagFailed"></param>
        /// <param name="hyLine"></param>
        /// <param name="basePoint"></param>
        /// <returns></returns>        
        private bool DrawTag(ref MarkOperation markOperation, List<DimData> lstElement, XYZ pSelStart, XYZ p1, MultipePipeDimData multilayer, ref bool tagFailed, HYLine hyLine, XYZ basePoint)
        {
            Transaction trans = new Transaction(document, "多管标注");
            // The transaction starts before the try, so the catch can always roll it back.
            trans.Start();
            try
            {
                tagFailed = false;
                //p1引线点
                HYLine endPDLine = null;
                HYLine pickLine = new HYLine(pSelStart, p1);
                // Text height is the form value times the view scale times 1.8; for "2.5" at scale
                // 100 it is 450. Text that does not parse throws, and the catch returns false.
                double textHeight = (double.Parse(multilayer.strLTextHeight)) * document.ActiveView.Scale * 1.8;
                // A null or empty list returns false before anything is created.
                if (lstElement == null) return false;
                if (lstElement.Count < 1) return false;
                //创建线
                if (multilayer.LineType.Contains("不带折线标注"))
                {
                    //先创建折线
                    double offeset = 2000;//偏移量暂时给定2000
                    // In the plain style, the lead lines are built with a fixed offset of 2000 and
                    // drawn as detail curves that are recorded in elementSet.
                    MultipePipeLines dimLines = new MultipePipeLines(uidoc, workPlane, multilayer, lstElement, p1, offeset, textHeight);
                    //主引线不受偏移影响
                    DrawDetailLines(dimLines.LeadLines);
                    document.Regenerate();
                    if (!IsSectionView())
                    {
                        // Outside section, detail and elevation views, the tag point snaps to the
                        // nearer end of the main line; with distances 2 and 5 to ends 0 and 1, it
                        // takes end 0.
                        if (Geometry.LessThan(p1.DistanceTo(dimLines.mainLine.Line.GetEndPoint(0)), p1.DistanceTo(dimLines.mainLine.Line.GetEndPoint(1))))
                        {
                            p1 = dimLines.mainLine.Line.GetEndPoint(0);
                        }
                        else
                        {
                            p1 = dimLines.mainLine.Line.GetEndPoint(1);
                        }
                    }
                    // A rubber-band line follows the cursor from p1 while the user picks where the
                    // level text goes, and endPDLine keeps the segment from p1 to that pick. A
                    // cancel here reaches the catch below, so the loop restarts instead of ending.
                    using (DrawLineJin drawline = new DrawLineJin(uidoc, workPlane))
                    {
                        drawline.StartPoint = p1;
                        p1 = Selection.PickPoint("指定标高值位置");
                        endPDLine = new HYLine(drawline.StartPoint, p1);
                        drawline.Dispose();
                    }

                }
                // The pipe size format loses its unit symbol inside this transaction, so a
                // rollback undoes that change together with the tag.
                SetDiameterUnit(document);
                // MarkPoint is the snapped or picked point; SecondLine is only set in the plain
                // style and stays null for the fold style.
                MultipePipeIndependent drawltag = new MultipePipeIndependent(document, Selection, uiApp, uidoc, workPlane, multilayer, elementSet, textHeight, 0.3)
                {
                    ListDuctOrPipe = lstElement,
                    MarkPoint = p1,
                    SecondLine = endPDLine
                };
                // On failure, the temporary curves are deleted and the transaction rolled back,
                // and true is returned with tagFailed set, so the loop retries.
                if (!drawltag.SetDuctsTag(pickLine))
                {
                    DeleteDetailCurve(multilayer);
                    tagFailed = true;
                    trans.RollBack();
                    return true;
                }
                //绘制标注成功后 删除第一、第二根详图线
                DeleteDetailCurve(multilayer);

                trans.Commit();
            }
            catch (Exception)
            {
                // Temporary curves are deleted before the rollback, and the status check avoids
                // rolling back a transaction that is no longer started.
                DeleteDetailCurve(multilayer);
                if (trans != null && trans.GetStatus() == TransactionStatus.Started)
                {
                    // An exception rolls back whatever the tag had created before the failure.
                    trans.RollBack();
                }
                return false;
            }
            //重置所有标注的显示状态
            markOperation.SetActiveDocAllLoadedTags(document, false);

            return true;

        }
        private bool IsSectionView()
        {
            // True for section, detail and elevation views; DrawTag skips the end-point snap in
            // these views.
            bool isSectionViewState = false;
            List<ViewType> viewTypes = new List<ViewType>();
            viewTypes.Add(ViewType.Section);
            viewTypes.Add(ViewType.Detail);//添加详图
            viewTypes.Add(ViewType.Elevation);
            foreach (var v in viewTypes)
            {
                if (document.ActiveView.ViewType == v)
                {
                    isSectionViewState = true;
                    break;
                }
            }
            return isSectionViewState;

        }
        /// <summary>
        /// 删除详图线
        /// </summary>
        /// <param name="multipePipeDimData"></param>
        public void DeleteDetailCurve(MultipePipeDimData multipePipeDimData)
        {
            // Acts only for the plain style; in the fold style elementSet is left unchanged. The
            // set is cleared and the model regenerated even when the set held no curves.
            if (multipePipeDimData.LineType.Contains("不带折线标注"))
            {
                // Only DetailCurve entries are deleted; the Clear call that follows drops any
                // other entries as well.
                foreach (Object obj in elementSet)
                {
                    if (obj is Autodesk.Revit.DB.DetailCurve)
                    {
                        document.DeleteElement(obj as Autodesk.Revit.DB.DetailCurve);
                    }
                }
                elementSet.Clear();
                document.Regenerate();
            }
        }

        /// <summary>
        /// 设置标注直径为D
        /// </summary>
        /// <param name="doc"></param>
        public void SetDiameterUnit(Autodesk.Revit.DB.Document doc)
        {
            // Changes the document-wide format of pipe sizes, not only the tags, and needs an open
            // transaction, which DrawTag provides.
            Autodesk.Revit.DB.Units units = doc.GetUnits();
            FormatOptions formatOptions = units.GetFormatOptions(UnitType.UT_PipeSize);
            formatOptions.UnitSymbol = UnitSymbolType.UST_NONE;
            units.SetFormatOptions(UnitType.UT_PipeSize, formatOptions);
            doc.SetUnits(units);
        }

        /// <summary>
        /// 绘制详图线
        /// </summary>
        private void DrawDetailLines(List<HYLine> hylines)
        {
            // Null or empty input does nothing; each created curve is inserted into elementSet so
            // it can be deleted after the tag.
            if (hylines == null || hylines.Count < 1)
                return;
            foreach (HYLine line in hylines)
            {
                elementSet.Insert(document.CreatHYDetailCurve(line.Line));
            }
        }
        /// <summary>
        /// 加载共享参数
        /// </summary>
        /// <param name="mark"></param>
        public bool AddSharedParameters(ref MarkOperation mark)
        {
            // Uses its own transaction; any exception rolls it back and returns false.
            Transaction trans = new Transaction(document, "多管标注");
            trans.Start();
            try
            {
                mark.AddAllShareParametes(uiApp);
                trans.Commit();
            }
            catch
            {
                trans.RollBack();
                return false;
            }

            return true;
        }
        /// <summary>
        /// 初始化工作平面
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        SketchPlane NewWorkPlane(Document document)
        {
            Transaction trans = new Transaction(document, "新建工作平面");
            trans.Start();
            // The plane normal is the view direction and its origin is the view origin; the new
            // sketch plane is set on the active view, so Execute reads it back through GetPlane.
            Plane plane = UnifiedModified.CreatePlane(document.ActiveView.ViewDirection, document.ActiveView.Origin);

            SketchPlane sketchPlane = document.CreatHYSketchPlane(plane);
            document.ActiveView.SketchPlane = sketchPlane;

            trans.Commit();

            return sketchPlane;
        }
        /// <summary>
        /// 获取可用的视图类型
        /// </summary>
        /// <returns></returns>
        List<ViewType> GetAllViewType()
        {
            // The view types in which Execute lets the command run; detail views are not in this
            // list.
            List<ViewType> viewTypes = new List<ViewType>();
            viewTypes.Add(ViewType.FloorPlan);//楼层平面
            viewTypes.Add(ViewType.CeilingPlan);//天花板平面
            viewTypes.Add(ViewType.Elevation);//立面
            viewTypes.Add(ViewType.Section);//剖面
            viewTypes.Add(ViewType.EngineeringPlan);//结构平面

            return viewTypes;

        }
        /// <summary>
        /// 根据两点选择元素  只选择管道、风管、桥架
        /// </summary>
        /// <param name="lstEle"></param>
        /// <param name="ptSelStart"></param>
        /// <param name="pEndPoint"></param>
        /// <param name="lstEleInViewParallel"></param>
        /// <param name="workPlane"></param>
        /// <param name="nMark"></param>
        /// <param name="multipeForm"></param>
        /// <returns></returns>
        public bool GetElementByTwoPoint(ref List<DimData> lstEle, ref XYZ ptSelStart, ref XYZ pEndPoint, List<Element> lstEleInViewParallel, Plane workPlane, int nMark, MultipePipeForm multipeForm)
        {
            //不属于拾取平面的元素移除
            List<Element> crossSectionElems = RemoveEleInPlane(document, ref lstEleInViewParallel);
            // RemoveEleInPlane has just moved elements whose axis runs along the view direction
            // into crossSectionElems; the elements left in lstEleInViewParallel are searched as
            // in-plane elements.
            try
            {
                if (multipeForm.rdoSelect.Checked)
                {
                    // nMark is a value parameter, set to 1 for pick mode and 0 for two-point mode
                    // only for the static search below; the caller's value does not change.
                    nMark = 1;
                    // In pick mode, the start point is the location point or the axis midpoint of
                    // the first in-plane element, projected onto the work plane; for ends (0,0,0)
                    // and (4,2,6) the midpoint is (2,1,3). The user then picks only the end point.
                    if (lstEleInViewParallel.Count > 0)
                    {
                        if (lstEleInViewParallel[0].Location is LocationPoint)
                        {
                            ptSelStart = (lstEleInViewParallel[0].Location as LocationPoint).Point;
                        }
                        else
                        {
                            XYZ point1 = (lstEleInViewParallel[0].Location as LocationCurve).Curve.GetEndPoint(0);
                            XYZ point2 = (lstEleInViewParallel[0].Location as LocationCurve).Curve.GetEndPoint(1);
                            ptSelStart = new XYZ((point1.X + point2.X) / 2.0, (point1.Y + point2.Y) / 2.0, (point1.Z + point2.Z) / 2.0);
                        }
                        ptSelStart = GetProject(ptSelStart, this.workPlane);
                        using (DrawLineJin drawLine = new DrawLineJin(uidoc, this.workPlane))
                        {
                            try
                            {
                                drawLine.StartPoint = ptSelStart;
                                // If the pick is cancelled, no point is chosen and nothing is
                                // tagged on this pass.
                                pEndPoint = Selection.PickPoint("指定标高值位置");
                                drawLine.Dispose();
                            }
                            catch { return false; }
                        }
                    }
                    else
                    {
                        // When no in-plane element was picked, the first cross-section element
                        // gives the start point. When both groups are empty, the points keep their
                        // earlier values and the search below finds nothing.
                        if (crossSectionElems.Count > 0)
                        {
                            if (crossSectionElems[0].Location is LocationPoint)
                            {
                                ptSelStart = (crossSectionElems[0].Location as LocationPoint).Point;
                            }
                            else
                            {
                                XYZ point1 = (crossSectionElems[0].Location as LocationCurve).Curve.GetEndPoint(0);
                                XYZ point2 = (crossSectionElems[0].Location as LocationCurve).Curve.GetEndPoint(1);
                                ptSelStart = new XYZ((point1.X + point2.X) / 2.0, (point1.Y + point2.Y) / 2.0, (point1.Z + point2.Z) / 2.0);
                            }
                            ptSelStart = GetProject(ptSelStart, this.workPlane);
                            using (DrawLineJin drawline = new DrawLineJin(uidoc, this.workPlane))
                            {
                                try
                                {
                                    drawline.StartPoint = ptSelStart;
                                    pEndPoint = Selection.PickPoint("指定标高值位置");
                                    drawline.Dispose();
                                }
                                catch { return false; }
                            }
                        }
                    }
                }
                else
                {
                    nMark = 0;
                    // In two-point mode, a cancel on the first point is not caught here and
                    // reaches Execute, where it can end the command; a cancel on the second point
                    // returns false.
                    ptSelStart = Selection.PickPoint("第一点 两点定义管道方向（模型管道内管中心线方向）");
                    ptSelStart = GetProject(ptSelStart, workPlane);
                    using (DrawLineJin drawline = new DrawLineJin(uidoc, workPlane))
                    {
                        try
                        {
                            drawline.StartPoint = ptSelStart;
                            pEndPoint = Selection.PickPoint("第二点   基准点(管道一半偏移，移动方案保持内侧管道不会上下侧移动)");
                            drawline.Dispose();
                        }
                        catch { return false; }
                    }
                }
                //线端点投影
                pEndPoint = GetProject(pEndPoint, workPlane);

                // Both groups are searched along the same pick line. The larger result wins and a
                // tie goes to the cross-section group, so one tag never mixes the two kinds; two
                // in-plane hits and three cross-section hits give the three.
                List<DimData> inPlaneDims = GetElementByTwoPoint(document, false, lstEleInViewParallel, ptSelStart, pEndPoint, workPlane, nMark, multipeForm);
                List<DimData> crossSectionDims = GetElementByTwoPoint(document, true, crossSectionElems, ptSelStart, pEndPoint, workPlane, nMark, multipeForm);

                if (inPlaneDims.Count > crossSectionDims.Count)
                    lstEle.AddRange(inPlaneDims);
                else
                    lstEle.AddRange(crossSectionDims);
                if (lstEle.Count < 1)
                {
                    HYMessageBox.Information("未找到可标注的管线！");
                    return false;
                }
                //对结果集进行排序
                lstEle = SortByDistance(pEndPoint, lstEle, workPlane);
                // If the end point lies on an element's axis as seen in the plane, it is moved one
                // internal unit (a foot) further along the pick direction, and only the first such
                // element counts. Example: start (0,0,0) and end (3,4,0) make the end (3.6,4.8,0).
                foreach (DimData data in lstEle)
                {
                    //判断第二个点与线端点的重复
                    if (data != null && data.Element != null)
                    {
                        LocationCurve lc = data.Element.Location as LocationCurve;
                        if (lc != null && lc.Curve != null)
                        {
                            IntersectionResult intersectionResult = lc.Curve.Project(pEndPoint);
                            if (intersectionResult != null)
                            {
                                XYZ pp = Transfer.Utils.Geometry.GetProjectPointByPlane(intersectionResult.XYZPoint, this.workPlane);
                                XYZ pend = Transfer.Utils.Geometry.GetProjectPointByPlane(pEndPoint, this.workPlane);
                                if (pp.IsAlmostEqualTo(pend))
                                {
                                    pEndPoint = pEndPoint + (pEndPoint - ptSelStart).Normalize();
                                    break;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
            // True only when at least one record was found; pEndPoint goes back to the caller
            // projected and with any shift applied.
            if (lstEle.Count > 0)
                return true;
            return false;

        }
        /// <summary>
        /// 移除不在拾取平面上的元素
        /// </summary>
        /// <param name="document"></param>
        /// <param name="lstEleInViewParallel"></param>
        /// <returns></returns>
        List<Element> RemoveEleInPlane(Document document, ref List<Element> lstEleInViewParallel)
        {
            List<Element> removeEles = new List<Element>();
            // i steps back after each RemoveAt so the element that moves into slot i is still
            // tested. The removed elements are returned, and the rest stay in the list passed by
            // ref.
            for (int i = 0; i < lstEleInViewParallel.Count; i++)
            {
                Element elem = lstEleInViewParallel[i];
                if (IsViewParallel(document, elem))
                {
                    removeEles.Add(elem);
                    lstEleInViewParallel.RemoveAt(i);
                    i--;
                }
            }
            return removeEles;
        }
        /// <summary>
        /// 方向向量是否和视图方向平行
        /// </summary>
        /// <param name="document"></param>
        /// <param name="elem"></param>
        /// <returns></returns>
        bool IsViewParallel(Document document, Element elem)
        {
            try
            {
                // A grid uses its line. Any other element needs a LocationCurve, and one without
                // it throws inside the try and counts as not parallel.
                XYZ dirVector = XYZ.BasisX;
                if (elem is Grid)
                {
                    Grid grid = elem as Grid;
                    Line line = grid.Curve as Line;
                    if (line == null)
                        return false;
                    dirVector = line.GetEndPoint(0) - line.GetEndPoint(1);

                }
                else
                {
                    dirVector = (elem.Location as LocationCurve).Curve.GetEndPoint(0) - (elem.Location as LocationCurve).Curve.GetEndPoint(1);
                }
                // Parallel means the axis is within 0.1 rad (about 5.7°) of the view direction or
                // of its reverse, as for a vertical riser in a floor plan.
                if (Math.Abs(dirVector.Normalize().AngleTo(document.ActiveView.ViewDirection)) <= 0.1
                    || Math.Abs(dirVector.Normalize().AngleTo(document.ActiveView.ViewDirection) - Math.PI) <= 0.1)
                {
                    return true;

                }
            }
            catch
            {

            }
            return false;

        }

        public static BoundingBoxXYZ transformMinAndMaxPt(XYZ minPt, XYZ maxPt, Transform transform)
        {
            // Maps the two corners through the transform and rebuilds Min and Max per axis; mapped
            // corners (5,1,0) and (2,4,3) give Min (2,1,0) and Max (5,4,3).
            BoundingBoxXYZ bbxyz = new BoundingBoxXYZ();
            XYZ mimPt1 = transform.OfPoint(minPt);
            XYZ maxPt1 = transform.OfPoint(maxPt);
            double minx = GetMinOrMaxValue(mimPt1.X, maxPt1.X, true);
            double miny = GetMinOrMaxValue(mimPt1.Y, maxPt1.Y, true);
            double minz = GetMinOrMaxValue(mimPt1.Z, maxPt1.Z, true);
            double maxx = GetMinOrMaxValue(mimPt1.X, maxPt1.X, false);
            double maxy = GetMinOrMaxValue(mimPt1.Y, maxPt1.Y, false);
            double maxz = GetMinOrMaxValue(mimPt1.Z, maxPt1.Z, false);
            bbxyz.Min = new XYZ(minx, miny, minz);
            bbxyz.Max = new XYZ(maxx, maxy, maxz);
            return bbxyz;
        }
        public static double GetMinOrMaxValue(double value1, double value2, bool isMin)
        {
            // Uses Geometry.LessThan, so values within its tolerance count as equal, and then
            // value2 is returned as the minimum and value1 as the maximum; (5,2,true) gives 2.
            if (Geometry.LessThan(value1, value2))
            {
                if (isMin)
                    return value1;
                else
                    return value2;
            }
            else
            {
                if (isMin)
                    return value2;
                else
                    return value1;
            }
        }

        //获取视图
        public static Autodesk.Revit.DB.Line GetViewData(Autodesk.Revit.DB.View sectionView)
        {
            // Takes the crop box into model space through its transform; p1 is the minimum corner
            // and p3 is the corner with maximum X and Y at minimum Z.
            BoundingBoxXYZ bbxyz = sectionView.CropBox;
            XYZ maxPt = bbxyz.Max;
            XYZ minPt = bbxyz.Min;
            Transform transform = bbxyz.Transform;
            BoundingBoxXYZ newBBxy = transformMinAndMaxPt(minPt, maxPt, transform);
            XYZ maxPt2 = newBBxy.Max;
            XYZ mimPt2 = newBBxy.Min;
            XYZ p1 = mimPt2;
            XYZ p3 = new XYZ(maxPt2.X, maxPt2.Y, mimPt2.Z);
            Autodesk.Revit.DB.Line l1 = Autodesk.Revit.DB.Line.CreateUnbound(p1, sectionView.RightDirection);
            Autodesk.Revit.DB.Line l2 = Autodesk.Revit.DB.Line.CreateUnbound(p3, sectionView.RightDirection);
            XYZ cropBoxCenter = sectionView.Origin;
            // l3 runs through the view origin at p1's height along the reversed view direction;
            // the signed parameters of p1 and p3 on it show which corner lies less far along that
            // direction.
            Autodesk.Revit.DB.Line l3 = Autodesk.Revit.DB.Line.CreateUnbound(new XYZ(cropBoxCenter.X, cropBoxCenter.Y, p1.Z), sectionView.ViewDirection.Negate());
            //交线
            double par1 = l3.Project(p1).Parameter;
            double par2 = l3.Project(p3).Parameter;
            Autodesk.Revit.DB.Line resultLine = null;
            // The result spans the crop width along RightDirection and passes through the corner
            // with the smaller parameter: through p3 when its parameter is smaller, otherwise
            // through p1.
            if (Geometry.LessThan(par2, par1))
            {
                resultLine = Autodesk.Revit.DB.Line.CreateBound(l2.Project(p1).XYZPoint, p3);
            }
            else
            {
                XYZ q = l1.Project(p3).XYZPoint;
                resultLine = Autodesk.Revit.DB.Line.CreateBound(p1, q);

            }

            return resultLine;
        }
        /// <summary>
        /// 给定条件找元素
        /// </summary>
        /// <param name="document"></param>
        /// <param name="bIsVerticalSec">平面视图，剖面视图</param>
        /// <param name="elems">候选元素</param>
        /// <param name="pStartPoint">起始点</param>
        /// <param name="pEndPoint">终点</param>
        /// <param name="workPlane">工作平面，用于获得给的起点、终点、拾取对象的投影坐标</param>
        /// <param name="nMark">判断是框选还是单选</param>
        /// <param name="multipeForm"></param>
        /// <returns></returns>
        public static List<DimData> GetElementByTwoPoint(Document document, bool bIsVerticalSec,
            List<Element> elems, XYZ pStartPoint, XYZ pEndPoint, Plane workPlane, int nMark, MultipePipeForm multipeForm)
        {
            List<DimData> lstEle = new List<DimData>();
            // The pick line joins the two projected points. parallelLine1 and verticalLine1 keep
            // its start but end at the end point's foot on the view's right and up lines, which
            // gives a horizontal and a vertical variant.
            HYLine hyLine = new HYLine(GetProject(pStartPoint, workPlane), GetProject(pEndPoint, workPlane));
            HYLine parallelLine1 = new HYLine(hyLine.StartPoint, Autodesk.Revit.DB.Line.CreateUnbound(hyLine.StartPoint, document.ActiveView.RightDirection).Project(hyLine.EndPoint).XYZPoint);
            HYLine verticalLine1 = new HYLine(hyLine.StartPoint, Autodesk.Revit.DB.Line.CreateUnbound(hyLine.StartPoint, document.ActiveView.UpDirection)
                .Project(hyLine.EndPoint).XYZPoint);
            //记录已经添加的元素
            List<ElementId> lstAdds = new List<ElementId>();
            foreach (Element elem in elems)
            {
                // Cross-section elements are matched through the face turned toward the viewer,
                // and in-plane elements through their axis projected onto the plane.
                if (bIsVerticalSec)
                {
                    Curve curve = (elem.Location as LocationCurve).Curve;
                    //标注线主方向
                    HYLine hyCVTemp = new HYLine(curve.GetEndPoint(0), curve.GetEndPoint(1));
                    List<Curve> lstLoops = new List<Curve>();
                    if (elem is ElectricalCableTray)
                    {
                        // All three classes use the same face search; an element of another class
                        // gets no edges and so matches nothing.
                        lstLoops = GetLstSurfaces(elem, document.ActiveView.ViewDirection);
                    }
                    else if (elem is MechanicalDuct)
                    {
                        lstLoops = GetLstSurfaces(elem, document.ActiveView.ViewDirection);
                    }
                    else if (elem is PlumbingPipe)
                    {
                        lstLoops = GetLstSurfaces(elem, document.ActiveView.ViewDirection);
                    }
                    //是否拱形
                    bool isArcLoop = false;
                    //拱形
                    XYZ arcCenter = XYZ.Zero;
                    double arcRadius = 0;
                    // An arc in the face outline marks a round section; otherwise the outline is
                    // treated as rectangular.
                    foreach (Curve v in lstLoops)
                    {
                        if (v is Arc)
                        {
                            isArcLoop = true;
                            break;
                        }
                    }
                    //用于做垂线
                    HYLine sdLine = hyLine;
                    // A pick line that IsParallel, with tolerance 0.1, finds horizontal or
                    // vertical in the view is replaced by that straight variant as the record's
                    // lead line.
                    if (parallelLine1.Line != null && hyLine.IsParallel(parallelLine1.Line, 0.1))
                    {
                        sdLine = parallelLine1;
                    }
                    else if (verticalLine1.Line != null && hyLine.IsParallel(verticalLine1.Line, 0.1))
                    {
                        sdLine = verticalLine1;
                    }
                    if (isArcLoop)
                    {
                        foreach (Curve curveLoop in lstLoops)
                        {
                            if (curveLoop is Arc)
                            {
                                Arc arc = curveLoop as Arc;
                                arcCenter = arc.Center;
                                arcRadius = arc.Radius;
                                arcCenter = GetProject(arcCenter, workPlane);
                                // In two-point mode, a round section is taken at once when the
                                // pick line passes within its radius of the centre. A pick line
                                // farther away must cross the line from IntersectionLine, or the
                                // element is skipped. Pick mode takes the element without this
                                // test.
                                if (!multipeForm.rdoSelect.Checked)//rdoSelect单选  此处非单选
                                {
                                    //框选  选中的点和选择的起始点之间的距离大于 垂线长度
                                    if (Geometry.LessThan(arcRadius, hyLine.GetDistance(arcCenter)))
                                    {
                                        Autodesk.Revit.DB.Line Intersectionline = null;//垂线
                                        if (!IntersectionLine(document, workPlane, arcRadius, curve as Autodesk.Revit.DB.Line, ref Intersectionline) || Intersectionline == null)
                                        {
                                            continue;
                                        }
                                        XYZ crossPoint = hyLine.IntersectionPoint(Intersectionline);
                                        if (!multipeForm.rdoSelect.Checked && crossPoint == null)//rdoSelect选择对象
                                        {
                                            continue;//框选选中的管道和起点做的垂线没有交点
                                        }
                                    }
                                }
                                // lstAdds keeps each element to one record even though its face
                                // may hold several arcs; PointPro is the projected arc centre.
                                if (!lstAdds.Contains(elem.Id))
                                {
                                    DimData dimData = new DimData();
                                    dimData.Element = elem;
                                    dimData.Line = sdLine;
                                    dimData.VercialPipe = true;
                                    dimData.PointPro = arcCenter;
                                    lstEle.Add(dimData);
                                    lstAdds.Add(elem.Id);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A rectangular section meets the pick line when any projected edge
                        // crosses it; two-point mode requires that, and pick mode does not.
                        bool crossesPickLine = false;
                        foreach (Curve c in lstLoops)
                        {
                            HYLine line = new HYLine(GetProject(c.GetEndPoint(0), workPlane), GetProject(c.GetEndPoint(1), workPlane));
                            if (line.Line != null && hyLine.IntersectionPoint(line.Line) != null)
                            {
                                crossesPickLine = true;
                                break;
                            }
                        }
                        if (!multipeForm.rdoSelect.Checked)//框选
                        {
                            if (crossesPickLine)
                            {
                                List<XYZ> lstX = new List<XYZ>();
                                //垂足
                                foreach (Curve c in lstLoops)
                                {
                                    // Each edge adds the foot of its start point on the pick line,
                                    // and after sorting with PointSort the first foot becomes
                                    // PointPro. A face with no edges gives no record.
                                    XYZ x = hyLine.GetProject(c.GetEndPoint(0));
                                    lstX.Add(x);
                                }
                                //对垂足排序
                                lstX.Sort(new PointSort());
                                if (lstX.Count > 0)
                                {
                                    DimData dataEle = new DimData();
                                    dataEle.Element = elem;
                                    dataEle.Line = sdLine;
                                    dataEle.VercialPipe = true;
                                    dataEle.PointPro = lstX[0];
                                    lstEle.Add(dataEle);
                                }
                            }
                        }
                        else
                        {
                            //垂足
                            List<XYZ> lstX = new List<XYZ>();
                            foreach (Curve c in lstLoops)
                            {
                                XYZ x = hyLine.GetProject(c.GetEndPoint(0));
                                lstX.Add(x);
                            }
                            //对垂足排序
                            lstX.Sort(new PointSort());
                            if (lstX.Count > 0)
                            {
                                DimData dataEle = new DimData();
                                dataEle.Element = elem;
                                dataEle.Line = sdLine;
                                dataEle.VercialPipe = true;
                                dataEle.PointPro = lstX[0];
                                lstEle.Add(dataEle);
                            }
                        }
                    }
                }
                else
                {
                    // For in-plane elements, PointPro is where the projected axis crosses the pick
                    // line. Two-point mode (nMark 0) skips an element the line misses, while pick
                    // mode keeps it with a null PointPro.
                    HYLine lineTemp = GetElementLine_OFF(elem, workPlane);
                    XYZ crossPoint = hyLine.IntersectionPoint(lineTemp.Line);
                    //框选
                    if (nMark == 0 && crossPoint == null) continue;
                    DimData dataEle = new DimData();
                    dataEle.Element = elem;
                    dataEle.VercialPipe = false;
                    dataEle.PointPro = crossPoint;
                    lstEle.Add(dataEle);
                }
            }
            return lstEle;
        }
        /// <summary>
        /// 根据法向和原点快速创建工作平面
        /// </summary>
        /// <param name="document"></param>
        /// <param name="normal"></param>
        /// <param name="orgin"></param>
        /// <returns></returns>
        static SketchPlane New2or2017WorkPlane(Document document, Autodesk.Revit.DB.XYZ normal, Autodesk.Revit.DB.XYZ orgin)
        {
            // Works like NewWorkPlane but takes the normal and origin from the caller; the new
            // plane also becomes the active view's sketch plane.
            Transaction trans = new Transaction(document, "新建工作平面");
            trans.Start();
            Plane plane = UnifiedModified.CreatePlane(normal, orgin);
            SketchPlane sketchPlane = document.CreatHYSketchPlane(plane);
            document.ActiveView.SketchPlane = sketchPlane;

            trans.Commit();

            return sketchPlane;
        }
        /// <summary>
        /// 计算管道交线
        /// </summary>
        /// <param name="document"></param>
        /// <param name="plane"></param>
        /// <param name="arcRadius"></param>
        /// <param name="line"></param>
        /// <param name="vLine"></param>
        /// <returns></returns>
        static bool IntersectionLine(Document document, Plane plane, double arcRadius, Autodesk.Revit.DB.Line line, ref Autodesk.Revit.DB.Line vLine)
        {
            try
            {
                XYZ point = line.GetEndPoint(0);
                XYZ point1 = line.GetEndPoint(1);
                // The angle is folded into 0..π/2, so it measures how far the axis leans from the
                // view direction whatever its sense; 2.8 rad becomes about 0.34.
                double angle = line.Direction.AngleTo(document.ActiveView.ViewDirection);//视图方向
                if (Geometry.LessThan(Math.PI / 2, angle))
                {
                    angle = Math.PI - angle;
                }
                // Read from the view parameter named 剖面框远裁剪; without it the method returns false.
                Parameter par = document.ActiveView.GetParameter("剖面框远裁剪");
                if (par == null)
                    return false;
                //尽头线端点偏移
                double FarA = par.AsDouble();
                //投影点
                XYZ p = GetProject(point, plane);
                XYZ p1 = GetProject(point1, plane);

                XYZ useP = XYZ.BasisX;
                XYZ disP = XYZ.BasisX;
                double ds = 0;
                // After this choice, point1 is the endpoint farther from the plane, useP is its
                // projection, disP is the projection of the nearer point and ds is the farther
                // distance; the else branch swaps the points to keep this. Distances 2 and 7 give
                // ds 7.
                if (Geometry.LessThan(point.DistanceTo(p), point1.DistanceTo(p1)))
                {
                    useP = p1;
                    disP = p;
                    ds = point1.DistanceTo(p1);
                }
                else
                {
                    useP = p;
                    disP = p1;
                    ds = point.DistanceTo(p);
                    XYZ swap = point;
                    point = point1;
                    point1 = swap;
                }
                // dis = ds·tan(angle) is how far a leaning axis moves sideways over depth ds; with
                // ds 10 and angle 0.1 it is about 1.003, and axisOnPlane is useP moved that far
                // toward disP.
                double dis = ds * Math.Tan(angle);
                XYZ dir1 = (disP - useP).Normalize();
                XYZ axisOnPlane = useP + dir1 * dis;
                XYZ dir2 = (point - disP).Normalize();
                XYZ dir3 = (point1 - useP).Normalize();
                XYZ point2 = point;
                XYZ lineStart = axisOnPlane;

                // Equal dir2 and dir3 mean both endpoints lie on the same side of the plane, and
                // the segment then runs from disP to the farther point. Otherwise it starts at
                // axisOnPlane and ends at point1 when the view direction matches dir2, else at
                // point.
                if (dir2.IsAlmostEqualTo(dir3))
                {
                    lineStart = disP;
                    point2 = point1;
                }
                else if (document.ActiveView.ViewDirection.IsAlmostEqualTo(dir2))
                {
                    point2 = point1;
                }
                else
                {
                    point2 = point;
                }
                //超下限
                if (Geometry.LessThan(FarA, ds))
                {
                    // When ds exceeds FarA, the far end is pulled back toward axisOnPlane to a
                    // slanted length of FarA/cos(angle); FarA 5 with angle 0 gives 5.
                    dir1 = (point2 - axisOnPlane).Normalize();
                    point2 = axisOnPlane + dir1 * (FarA / Math.Cos(angle));
                }
                // Both ends are projected onto the plane and each is pushed outward by the arc
                // radius; ends (0,0,0) and (4,0,0) with radius 0.5 become (-0.5,0,0) and
                // (4.5,0,0). Coinciding ends or any exception give false.
                point = GetProject(lineStart, plane);
                point1 = GetProject(point2, plane);
                //移动线
                point = point + (point - point1).Normalize() * arcRadius;
                point1 = point1 + (point1 - point).Normalize() * arcRadius;
                if (point.IsAlmostEqualTo(point1))
                {
                    return false;
                }
                vLine = Autodesk.Revit.DB.Line.CreateBound(point, point1);
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 投影到指定平面
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        static HYLine GetElementLine_OFF(Element elem, Plane plane)
        {
            // Returns null for an element without a LocationCurve or on any other failure;
            // otherwise it returns the element's endpoints projected onto the plane.
            HYLine hyline = null;
            try
            {
                Curve curve = (elem.Location as LocationCurve).Curve;
                XYZ p = GetProject(curve.GetEndPoint(0), plane);
                XYZ p1 = GetProject(curve.GetEndPoint(1), plane);
                hyline = new HYLine(p, p1);
            }
            catch
            {

            }
            return hyline;
        }
        /// <summary>
        /// 获取法向与给定方向一致的平面的边线
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        static List<Curve> GetLstSurfaces(Element elem, XYZ direction)
        {
            List<Curve> lstCurves = new List<Curve>();
            PlanarFace planarFace = null;
            // Looks for a planar face whose normal matches the direction within 0.1, so a face
            // pointing the opposite way is not taken. The break leaves only the inner loop, so a
            // later solid with a match replaces an earlier one. No match gives an empty list.
            List<Solid> lstSolids = GetLstSolid(elem);
            foreach (Solid solid in lstSolids)
            {
                List<PlanarFace> lstPlanarFaces = GetSolidPlanarFace(solid);
                foreach (PlanarFace face in lstPlanarFaces)
                {
                    if (face.FaceNormal.Normalize().IsAlmostEqualTo(direction.Normalize(), 0.1))
                    {
                        planarFace = face;
                        break;
                    }
                }
            }
            if (planarFace == null)
            {
                return lstCurves;
            }
            // All edge loops of the face, the outer one and any inner ones, are flattened into one
            // curve list.
            List<CurveLoop> lstCvLoop = planarFace.GetEdgesAsCurveLoops().ToList();
            List<Curve> lstCv = LstCvLoop2LstCurve(lstCvLoop);
            lstCurves.AddRange(lstCv);
            return lstCurves;
        }
        /// <summary>
        /// 获得里面solid中的palnarface（Geometry组成元素）
        /// </summary>
        /// <param name="solid"></param>
        /// <returns></returns>
        public static List<PlanarFace> GetSolidPlanarFace(Solid solid)
        {
            // Curved faces, such as a pipe's cylinder, are dropped, so only flat faces are
            // returned.
            List<PlanarFace> lstplanarface = new List<PlanarFace>();
            FaceArray facearray = solid.Faces;
            foreach (Face face in facearray)
            {
                if (face is PlanarFace)
                {
                    lstplanarface.Add(face as PlanarFace);
                }
            }
            return lstplanarface;
        }
        /// <summary>
        /// 将curveLoop作为list返回
        /// </summary>
        /// <param name="lstCurveLoop"></param>
        /// <returns></returns>
        public static List<Curve> LstCvLoop2LstCurve(List<CurveLoop> lstCurveLoop)
        {
            List<Curve> lstCurve = new List<Curve>();
            foreach (CurveLoop curveLoop in lstCurveLoop)
            {
                lstCurve.AddRange(curveLoop.Cast<Curve>().ToList());
            }
            return lstCurve;
        }
        /// <summary>
        /// 首先获取几何Element
        /// </summary>
        /// <param name="ThisElement"></param>
        /// <returns></returns>
        public static List<Solid> GetLstSolid(Element ThisElement)
        {
            List<Solid> lstSolid = new List<Solid>();
            Options opt = new Options();
            GeometryElement geomRet = ThisElement.get_Geometry(opt);
            GetLstSolid(geomRet, ref lstSolid);
            return lstSolid;
        }
        /// <summary>
        /// 用递归算法获取solid
        /// </summary>
        /// <param name="useGermetry"></param>
        /// <param name="lstSolid"></param>
        /// <param name="useTransform"></param>
        public static void GetLstSolid(GeometryElement useGermetry, ref List<Solid> lstSolid, Transform useTransform = null)
        {
            foreach (GeometryObject source in useGermetry)
            {
                // Top-level solids are taken as they are. Solids inside instances are moved by the
                // accumulated transform, where a nested instance's transform is multiplied onto
                // its parent's, so all results share model coordinates.
                if (null != (source as Autodesk.Revit.DB.Solid))
                {
                    Autodesk.Revit.DB.Solid firstsolid = source as Autodesk.Revit.DB.Solid;
                    //需要transform
                    if (useTransform != null)
                    {
                        firstsolid = Autodesk.Revit.DB.SolidUtils.CreateTransformed(firstsolid, useTransform);
                    }
                    lstSolid.Add(firstsolid);
                }
                else if (null != (source as Autodesk.Revit.DB.GeometryInstance))
                {
                    Autodesk.Revit.DB.GeometryInstance gInstance = source as Autodesk.Revit.DB.GeometryInstance;
                    //获得transform
                    Autodesk.Revit.DB.Transform instanceTransform = gInstance.Transform;
                    if (useTransform != null)
                    {
                        instanceTransform = useTransform.Multiply(instanceTransform);
                    }
                    GetLstSolid(gInstance.SymbolGeometry, ref lstSolid, instanceTransform);
                }
            }
        }
        /// <summary>
        /// 使用距离排序工具排序
        /// </summary>
        /// <param name="pEndPoint"></param>
        /// <param name="lstEle"></param>
        /// <param name="workPlane"></param>
        /// <returns></returns>
        private List<DimData> SortByDistance(XYZ pEndPoint, List<DimData> lstEle, Plane workPlane)
        {
            //排序
            List<DimData> lstEleResult = new List<DimData>();
            Dictionary<DimData, double> dicEle = new Dictionary<DimData, double>();
            // Cross-section records measure from their lead line's end point to PointPro. In-plane
            // records measure from the end point to its foot on the element's axis in the plane;
            // elements whose curve is not a straight Line get no distance and are left out of the
            // result.
            pEndPoint = GetProject(pEndPoint, workPlane);
            double dis = 0.0;
            foreach (DimData data in lstEle)
            {
                if (data.VercialPipe)
                {
                    dis = data.Line.EndPoint.DistanceTo(data.PointPro);
                    dicEle.Add(data, dis);
                }
                else
                {
                    Line line = (data.Element.Location as LocationCurve).Curve as Line;
                    if (line == null)
                        continue;
                    HYLine hyLineTemp = new HYLine(
                        GetProject(line.GetHYEndPoint(0), workPlane),
                        GetProject(line.GetHYEndPoint(1), workPlane));
                    // Made unbound so the foot is found even beyond the ends of the pipe.
                    hyLineTemp.MakeUnBound();
                    XYZ xScr = GetProject(hyLineTemp.GetProject(pEndPoint), workPlane);
                    pEndPoint = GetProject(pEndPoint, workPlane);
                    dis = xScr.DistanceTo(pEndPoint);
                    dicEle.Add(data, dis);
                }
            }
            // Sorted nearest first; OrderBy is stable, so equal distances keep their input order.
            // Distances 3, 1 and 2 give the order second, third, first.
            foreach (System.Collections.Generic.KeyValuePair<DimData, double> pair in dicEle.OrderBy(m => m.Value))
            {
                lstEleResult.Add(pair.Key);
            }
            return lstEleResult;
        }
        /// <summary>
        /// 收集视图下的元素
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        private List<Element> GetAllElementTwo(Document document)
        {
            try
            {
                // Only pipes, ducts and cable trays visible in the active view are collected. Any
                // failure yields an empty list, which later shows the nothing-found message.
                ElementClassFilter pipeFilter = new ElementClassFilter(typeof(PlumbingPipe));
                ElementClassFilter ductFilter = new ElementClassFilter(typeof(MechanicalDuct));
                ElementClassFilter cableTrayFilter = new ElementClassFilter(typeof(ElectricalCableTray));
                LogicalOrFilter classFilters = new LogicalOrFilter(new List<ElementFilter> { pipeFilter, ductFilter, cableTrayFilter });
                List<Element> lstEleInAllView = new FilteredElementCollector(document, document.ActiveView.Id)
                    .WherePasses(classFilters).ToElements().ToList();//过滤该视图下管道
                return lstEleInAllView;
            }
            catch
            {

            }
            return new List<Element>();
        }
        /// <summary>
        /// 获取精度下的xyz的投影
        /// </summary>
        /// <param name="p"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        public static XYZ GetProject(XYZ p, Plane plane)
        {
            // A null plane gives a null point.
            if (plane == null)
                return null;
            XYZ pOrigion = plane.Origin;
            XYZ pNormal = plane.Normal;
            // Orthogonal projection of p onto the plane, expanded per coordinate and divided by
            // |n|², so a normal that is not unit length still gives the foot of the perpendicular.
            // Example: normal (0,0,2), origin (0,0,5), p (1,2,9) gives (1,2,5).
            double x = (pNormal.X * pNormal.Y * pOrigion.Y + pNormal.Y * pNormal.Y * p.X - pNormal.X * pNormal.Y * p.Y + pNormal.X * pNormal.Z * pOrigion.Z + pNormal.Z * pNormal.Z * p.X - pNormal.X * pNormal.Z * p.Z + pNormal.X * pNormal.X * pOrigion.X) / (pNormal.X * pNormal.X + pNormal.Y * pNormal.Y + pNormal.Z * pNormal.Z);
            double y = (pNormal.Y * pNormal.Z * pOrigion.Z + pNormal.Z * pNormal.Z * p.Y - pNormal.Y * pNormal.Z * p.Z + pNormal.Y * pNormal.X * pOrigion.X + pNormal.X * pNormal.X * p.Y - pNormal.X * pNormal.Y * p.X + pNormal.Y * pNormal.Y * pOrigion.Y) / (pNormal.X * pNormal.X + pNormal.Y * pNormal.Y + pNormal.Z * pNormal.Z);
            double z = (pNormal.X * pOrigion.X * pNormal.Z + pNormal.X * pNormal.X * p.Z - pNormal.X * p.X * pNormal.Z + pNormal.Y * pOrigion.Y * pNormal.Z + pNormal.Y * pNormal.Y * p.Z - pNormal.Y * p.Y * pNormal.Z + pNormal.Z * pNormal.Z * pOrigion.Z) / (pNormal.X * pNormal.X + pNormal.Y * pNormal.Y + pNormal.Z * pNormal.Z);
            return new XYZ(x, y, z);
        }
        /// <summary>
        /// 设置所有的数据字典
        /// </summary>
        private void SetDictionary()
        {
            //得到当前系统的字体，并保存，下拉框数据源
            DimDate.FontFamily = new List<string>();
            InstalledFontCollection installedFonts =
                new InstalledFontCollection();

            // The names of installed fonts fill the static font list.
            foreach (System.Drawing.FontFamily fontFamily in installedFonts.Families)
            {
                DimDate.FontFamily.Add(fontFamily.Name);
            }

            //filteredElement将族加载进来
            FilteredElementCollector allCollector = new FilteredElementCollector(document);
            IList<Element> elementTypes = allCollector.OfClass(typeof(ElementType)).ToElements();
            List<string> arrowType = new List<string>();
            // Arrow types are element types of the two named symbol families, excluding types
            // named like a family and any duplicates. The list is sorted, with <无> inserted at the
            // top.
            foreach (ElementType elementType in elementTypes)
            {
                if (elementType.get_Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM).AsString() == "线性符号" ||
                    elementType.get_Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM).AsString() == "建筑符号")
                {
                    if (elementType.Name != "建筑符号" && elementType.Name != "线性符号" && !arrowType.Contains(elementType.Name))
                    {
                        arrowType.Add(elementType.Name);
                    }
                }
            }
            arrowType.Sort();
            arrowType.Insert(0, "<无>");
            DimDate.ArrowType = arrowType;
        }
    }
}
