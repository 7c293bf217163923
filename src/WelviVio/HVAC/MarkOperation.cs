/*
 * Three document helpers for marking. AddAllShareParametes binds every parameter in the
 * SharedParameters.txt file beside the assembly to pipes, ducts and cable trays as instance
 * parameters. SetActiveDocAllLoadedTags sets the leader flag on all pipe, duct and cable tray tags
 * in one transaction. SearchDimesionTypeByName returns a linear dimension type by name, or
 * duplicates one from a template type.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WelviVio.HVAC
{
    /// <summary>
    /// 标注用的共享参数与标记
    /// </summary>
    public class MarkOperation
    {
        /// <summary>
        /// 随插件发布的共享参数文件
        /// </summary>
        private static readonly string SharedParameterFile = Path.Combine(Path.GetDirectoryName(typeof(MarkOperation).Assembly.Location), "SharedParameters.txt");

        /// <summary>
        /// 把共享参数文件中的参数作为实例参数绑定到管道、风管、桥架（已绑定的跳过）
        /// </summary>
        public void AddAllShareParametes(UIApplication uiApp)
        {
            Application app = uiApp.Application;
            Document doc = uiApp.ActiveUIDocument.Document;
            // The user's shared parameter file path is saved before the application is pointed at
            // the plugin's file. The finally block puts the user's path back even if binding
            // fails.
            string userFile = app.SharedParametersFilename;
            app.SharedParametersFilename = SharedParameterFile;
            try
            {
                DefinitionFile file = app.OpenSharedParameterFile();
                // One category set is built once and reused for every binding.
                CategorySet categories = app.Create.NewCategorySet();
                categories.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_PipeCurves));
                categories.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctCurves));
                categories.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_CableTray));
                foreach (DefinitionGroup group in file.Groups)
                {
                    foreach (Definition definition in group.Definitions)
                    {
                        // Definitions already bound in the document are skipped and keep their
                        // existing binding. A new binding needs a transaction opened by the
                        // caller, since this method starts none.
                        if (!doc.ParameterBindings.Contains(definition))
                        {
                            doc.ParameterBindings.Insert(definition, app.Create.NewInstanceBinding(categories));
                        }
                    }
                }
            }
            finally
            {
                app.SharedParametersFilename = userFile;
            }
        }

        /// <summary>
        /// 重置文档中管道、风管、桥架标记的引线显示状态
        /// </summary>
        public void SetActiveDocAllLoadedTags(Document doc, bool hasLeader)
        {
            // Only tags whose HasLeader differs from the requested value are taken, so a second
            // call with the same value finds none. The Category null test comes first, so tags
            // without a category are skipped before Id is read.
            List<IndependentTag> tags = new FilteredElementCollector(doc).OfClass(typeof(IndependentTag)).Cast<IndependentTag>()
                .Where(tag => tag.HasLeader != hasLeader && tag.Category != null
                    && (tag.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeTags
                    || tag.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctTags
                    || tag.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CableTrayTags))
                .ToList();
            // When nothing needs changing, no transaction is opened.
            if (tags.Count == 0)
                return;
            using (Transaction trans = new Transaction(doc, "多管标注"))
            {
                trans.Start();
                foreach (IndependentTag tag in tags)
                {
                    tag.HasLeader = hasLeader;
                }
                trans.Commit();
            }
        }

        /// <summary>
        /// 按名称查找尺寸标注类型，没有则以标识类型(或首个线性标注类型)为样板复制一个
        /// </summary>
        /// <param name="typeName">类型名称</param>
        /// <param name="doc">文档</param>
        /// <param name="elmsType">文档中的所有尺寸标注类型</param>
        /// <param name="dimType">找到或复制出的类型</param>
        /// <param name="markType">作为样板的标识类型名称</param>
        /// <param name="bSerach">找到或复制出类型时为true，调用者随后写入字体设置</param>
        public DimensionType SearchDimesionTypeByName(string typeName, Document doc, ref List<Element> elmsType, ref DimensionType dimType, string markType, ref bool bSerach)
        {
            // elmsType is replaced with every dimension type in the document, whatever the caller
            // passed in.
            elmsType = new FilteredElementCollector(doc).OfClass(typeof(DimensionType)).ToElements().ToList();
            DimensionType baseType = null;
            foreach (DimensionType type in elmsType.Cast<DimensionType>().Where(t => t.StyleType == DimensionStyleType.Linear))
            {
                // An exact name match returns at once, and bSerach is then left as the caller set
                // it.
                if (type.Name == typeName)
                {
                    dimType = type;
                    return dimType;
                }
                // baseType starts as the first linear type and is replaced by any linear type
                // named markType. For example, linear types A, B and C with markType B give B;
                // with no match they give A.
                if (baseType == null || type.Name == markType)
                    baseType = type;
            }
            // With no linear type at all, bSerach becomes false and dimType null. Duplicate needs
            // a transaction opened by the caller.
            bSerach = baseType != null;
            dimType = baseType?.Duplicate(typeName) as DimensionType;
            return dimType;
        }
    }
}
