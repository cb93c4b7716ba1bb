// Stand-in for the "Stores" namespace that src/ScoreHUD.cs imports; nothing from it is used.
namespace Stores { }
