/*
 * Same signatures as the UI namespace delegates, but distinct types.
 */
namespace UploadVisitor.spical
{
    public delegate void SelectMainTabChanged(object sender, int index);

    public delegate void CheckUpdate();
   
    
}
