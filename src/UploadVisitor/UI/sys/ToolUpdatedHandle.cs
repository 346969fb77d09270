/*
 * Callback reporting a tool's updated version, tagged by an integer type.
 */
namespace UploadVisitor.UI.sys
{
    public delegate void ToolUpdated(int type, string version);
}
