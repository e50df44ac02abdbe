namespace SelleZo.Sequence.DataStreams.Design.Web
{
}
