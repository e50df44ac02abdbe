/*
 * Holds fixed Guid ids for templates and controls; UIGenerationMetadataProvider uses many of them
 * as the dictionary keys under which it registers its query and property generators and looks them
 * up again.
 */
using System;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
    /// <summary>
    /// Each id must stay distinct from the others registered beside it, because the provider adds
    /// them with Dictionary.Add, which throws on a duplicate key and would make the provider's
    /// static constructor fail.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// The ids are static readonly rather than const because C# cannot declare a Guid constant,
        /// so each Guid is parsed once during type initialization.
        /// </summary>
        internal static readonly Guid FormViewTemplateId = new Guid("45fd2dd2-b093-4911-a28f-e79946e6220b");
        internal static readonly Guid FormViewTemplateRowId = new Guid("ab016411-96c9-47a0-a770-de1eba84098b");
        internal static readonly Guid TextBoxTemplateId = new Guid("ef49477f-85e2-413d-b45f-e254b2af3f59");
        internal static readonly Guid LabelTemplateId = new Guid("e7e6c64f-99a2-40b3-bc8d-484c9ced7a2c");
        internal static readonly Guid CheckBoxTemplateId = new Guid("d2031e83-05aa-4266-864c-4e5d21f48c84");
        internal static readonly Guid HiddenFieldTemplateId = new Guid("8ae037aa-65e1-482a-b80d-65dd08f97d8e");
        internal static readonly Guid DropDownListTemplateId = new Guid("37b7a152-4fc3-4331-b9be-67f17a3b8121");
        internal static readonly Guid RadioButtonListTemplateId = new Guid("f4a05294-3f22-4743-8e8e-7e9ea9142d58");
        internal static readonly Guid DatePickerTemplateId = new Guid("94217660-89d8-415e-beef-61841012345f");
        internal static readonly Guid DateTimePickerTemplateId = new Guid("cd46551f-d228-4476-9017-1870da7c5095");
        internal static readonly Guid GridViewTemplateId = new Guid("42e09c3a-4c7d-4867-934f-868ce50519b6");
        internal static readonly Guid GridViewTemplateColumnId = new Guid("0c5d08ac-1bb3-4125-a52a-c8bec76c7b3c");
        internal static readonly Guid NumericTextBoxTemplateId = new Guid("b2e304f4-369b-450c-9f1e-ad1532a07352");
        /// <summary>
        /// Guid parsing ignores hex letter case, so this upper-case text gives a value that
        /// compares equal however it is later formatted.
        /// </summary>
        internal static readonly Guid FormTemplateId = new Guid("99C687A8-5EDB-4FB0-87E5-0681FBFCCCEC");
        internal static readonly Guid FormContentTemplateId = new Guid("3dda8788-0a7a-424b-9c43-18def21c959a");
        internal static readonly Guid ReadOnlyFormTemplateId = new Guid("35e42bf7-1a41-48d6-8ac9-78fce55beec1");
        internal static readonly Guid FileUploadTemplateId = new Guid("5ba6fdad-3c57-4664-b19f-9e86384075ce");
        internal static readonly Guid MobileFormTemplateId = new Guid("7fe3d428-9da8-45b9-899e-5d1107364790");
        internal static readonly Guid MobileFormContentTemplate = new Guid("817ce89d-8f3a-4d5b-8109-225b5dc3fb46");
        internal static readonly Guid LiteralTemplateId = new Guid("d5b080b1-ad75-47da-a297-01b50b8449ae");
        internal static readonly Guid HyperLinkTemplateId = new Guid("254b8827-c502-47bd-8838-e9a4a15af2b8");
        internal static readonly Guid LinkButtonTemplateId = new Guid("181bcdad-b929-4277-a090-a8e9dab62215");
        internal static readonly Guid TimePickerTemplateId = new Guid("1df5020e-125f-4bf4-9371-7f3eecba98f2");

        // Responsive
        internal static readonly Guid ResponsiveFormTemplateId = new Guid("80702685-3de0-4cef-82c4-44d3ad56d8ea");
        internal static readonly Guid ResponsiveFormContentTemplateId = new Guid("b2de4508-852c-4256-87c3-b639185a51f7");
        /// <summary>
        /// GetDefaultQueryGenerator indexes the query registry directly with this id and
        /// ResponsiveFormTemplateId, so both must stay registered there.
        /// </summary>
        internal static readonly Guid ResponsiveReadOnlyFormTemplateId = new Guid("f92e04a0-e169-4600-9f7a-f1ae27a0e2af");

    }
}
