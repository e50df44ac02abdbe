/*
 * Lists the kinds of change to an entity model workspace, with fixed numeric values.
 */
namespace SelleZo.Sequence.Data;

enum EntityModelWorkspaceChangeAction
{
	TableSchemaChanged = 0,
	DataChanged = 1,
	TableDeleted = 2,
	Reload = 3
}
