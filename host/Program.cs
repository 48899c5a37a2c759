// Does the host's part that Unity does for the app: loads the scene, calls Start on every
// component, then delivers the clicks read from standard input.
System.Collections.Generic.List<UnityEngine.GameObject> roots = Scene.Build();
Scene.Start(roots);
Scene.Run(roots, System.Console.In);
