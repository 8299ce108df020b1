// Stands in for the zennerix namespace that src/OnEnableCheckHour.cs imports (`using zennerix;`);
// src uses nothing from it, so the namespace is declared empty.
namespace zennerix
{
}
