/*
 * Three scene kinds, Welcome, Hall and Game, as an internal enum.
 */
namespace Game.Client
{
    enum SceneType
    {
        Welcome,
        Hall,
        Game
    }
}
