// Named by a using-directive here but holding no type in any assembly of the build; declared empty
// so the directive compiles.
namespace SelleZo.Sequence.Canonicalization { }
