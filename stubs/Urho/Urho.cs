// Plain stand-in for the Urho game engine: only the members that UniversalGridMatching and
// UiButton call. Scene nodes keep their positions, rotations and components and the vector
// types do real arithmetic, but nothing is rendered, nothing is loaded from disk and a
// raycast hits nothing.
using System;
using System.Collections.Generic;

namespace Urho
{
    /// <summary>
    /// Node transforms and the vector and quaternion math compute for real, but resources are empty
    /// objects and Graphics reports 1 by 1 unless set, where Urho loads files and reports the
    /// window; Start and OnUpdate run only when RunStart and RunUpdate are called.
    /// </summary>
    public class ApplicationOptions
    {
        public string AssetsFolder { get; }

        public ApplicationOptions(string assetsFolder = null)
        {
            AssetsFolder = assetsFolder;
        }
    }

    public class Context { }

    public class Application
    {
        public ApplicationOptions Options { get; }
        public ResourceCache ResourceCache { get; } = new ResourceCache();
        public UI UI { get; } = new UI();
        public Input Input { get; } = new Input();
        public Graphics Graphics { get; } = new Graphics();
        public Renderer Renderer { get; } = new Renderer();

        public Application(ApplicationOptions options)
        {
            Options = options;
        }

        protected virtual void Start() { }

        protected virtual void OnUpdate(float timeStep) { }

        internal void RunStart() => Start();

        internal void RunUpdate(float timeStep) => OnUpdate(timeStep);
    }

    public class ResourceCache
    {
        /// <summary>
        /// Any name gives a new empty resource, never null; Urho returns null when the file cannot
        /// be found.
        /// </summary>
        public Material GetMaterial(string name, bool sendEventOnFailure = true) => new Material();
        public Model GetModel(string name) => new Model();
        public Font GetFont(string name) => new Font();
        public XmlFile GetXmlFile(string name) => new XmlFile();
    }

    public class Model { }
    public class Font { }
    public class XmlFile { }
    public class Technique { }

    public static class CoreAssets
    {
        public static class Techniques
        {
            public static readonly Technique NoTextureUnlitVCol = new Technique();
        }
    }

    public class Material
    {
        private readonly Dictionary<uint, Technique> _techniques = new Dictionary<uint, Technique>();

        public void SetTechnique(uint index, Technique technique) => _techniques[index] = technique;
    }

    public class UI
    {
        public Gui.UIElement Root { get; } = new Gui.UIElement();
    }

    public class Graphics
    {
        public int Width { get; set; } = 1;
        public int Height { get; set; } = 1;
    }

    public class Renderer
    {
        private readonly Dictionary<uint, Viewport> _viewports = new Dictionary<uint, Viewport>();

        public void SetViewport(uint index, Viewport viewport) => _viewports[index] = viewport;
    }

    public class Viewport
    {
        public Scene Scene { get; }
        public Camera Camera { get; }

        public Viewport(Scene scene, Camera camera, object renderPath)
        {
            Scene = scene;
            Camera = camera;
        }
    }

    public enum MouseButton { Left = 1, Middle = 2, Right = 4 }
    public enum Key { LeftShift, LeftCtrl, LeftAlt }
    public enum TransformSpace { Local, Parent, World }
    public enum PrimitiveType { TriangleList, LineList }
    public enum FaceCameraMode { None, RotateXyz }
    public enum RayQueryLevel { Aabb, Triangle }
    public enum DrawableFlags : uint { Geometry = 1 }

    /// <summary>
    /// Input as the host's surface reports it; nothing is pressed unless the host sets it.
    /// </summary>
    public class Input
    {
        /// <summary>
        /// These sets and mouse values stay as set until the host changes them, so
        /// GetMouseButtonPress keeps returning true; Urho clears presses and mouse motion at the
        /// start of each frame.
        /// </summary>
        public HashSet<MouseButton> ButtonsDown { get; } = new HashSet<MouseButton>();
        public HashSet<MouseButton> ButtonsPressed { get; } = new HashSet<MouseButton>();
        public HashSet<Key> KeysDown { get; } = new HashSet<Key>();
        public IntVector2 MousePosition { get; set; }
        public IntVector2 MouseMove { get; set; }
        public int MouseMoveX => MouseMove.X;
        public int MouseMoveY => MouseMove.Y;
        public int MouseMoveWheel { get; set; }

        public bool GetMouseButtonPress(MouseButton button) => ButtonsPressed.Contains(button);
        public bool GetMouseButtonDown(MouseButton button) => ButtonsDown.Contains(button);
        public bool GetKeyDown(Key key) => KeysDown.Contains(key);
    }

    public class Node
    {
        private readonly List<Node> _children = new List<Node>();
        private readonly List<Component> _components = new List<Component>();

        public string Name { get; set; }
        public Node Parent { get; private set; }
        public bool Enabled { get; private set; } = true;
        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; } = Quaternion.Identity;
        public Vector3 Scale { get; set; } = new Vector3(1, 1, 1);
        public Vector3 Direction => Rotation * new Vector3(0, 0, 1);
        public Vector3 Up => Rotation * Vector3.Up;
        public Vector3 Right => Rotation * new Vector3(1, 0, 0);

        public Node CreateChild(string name = null)
        {
            var child = new Node { Name = name, Parent = this };
            _children.Add(child);
            return child;
        }

        public T CreateComponent<T>() where T : Component, new()
        {
            var component = new T();
            AddComponent(component, 0);
            return component;
        }

        public void AddComponent(Component component, uint id)
        {
            component.Node = this;
            _components.Add(component);
        }

        /// <summary>
        /// Matches the first component of type T or any subclass; Urho matches only the exact type.
        /// </summary>
        public T GetComponent<T>() where T : Component => (T)_components.Find(c => c is T);

        public void Remove()
        {
            Parent?._children.Remove(this);
            Parent = null;
        }

        public void SetDeepEnabled(bool enabled)
        {
            Enabled = enabled;
            _children.ForEach(c => c.SetDeepEnabled(enabled));
        }

        public void SetDirection(Vector3 direction) => Rotation = Quaternion.FromRotationTo(new Vector3(0, 0, 1), direction);

        /// <summary>
        /// World is treated like Parent and the result is not renormalised; Urho converts world
        /// rotations through the parent and renormalises.
        /// </summary>
        public void Rotate(Quaternion delta, TransformSpace space) => Rotation = space == TransformSpace.Local ? Rotation * delta : delta * Rotation;

        /// <summary>
        /// The space argument is ignored and point and delta act as in parent space; Urho honours
        /// TransformSpace.Local and World.
        /// </summary>
        public void RotateAround(Vector3 point, Quaternion delta, TransformSpace space)
        {
            Position = point + delta * (Position - point);
            Rotation = delta * Rotation;
        }

        /// <summary>
        /// The up vector and space are ignored, so the roll about the new direction comes from
        /// FromRotationTo rather than from up as in Urho.
        /// </summary>
        public void LookAt(Vector3 target, Vector3 up, TransformSpace space)
        {
            var direction = target - Position;
            if (direction.Length > 0) SetDirection(direction);
        }
    }

    public class Scene : Node { }

    public class Component
    {
        public Node Node { get; internal set; }
    }

    public class Octree : Component
    {
        /// <summary>
        /// Nothing is rendered, so a ray hits nothing.
        /// </summary>
        public RayQueryResult? RaycastSingle(Ray ray, RayQueryLevel level, float maxDistance, DrawableFlags flags, uint viewMask = uint.MaxValue) => null;
    }

    public struct RayQueryResult
    {
        public Node Node { get; set; }
        public Vector3 Position { get; set; }
    }

    public struct Ray
    {
        public Vector3 Origin;
        public Vector3 Direction;
    }

    public class Light : Component { }

    public class Camera : Component
    {
        /// <summary>
        /// The screen coordinates are ignored: every ray starts at the camera node and points along
        /// its facing, whereas Urho casts through the given point of the view.
        /// </summary>
        public Ray GetScreenRay(float x, float y) => new Ray { Origin = Node.Position, Direction = Node.Direction };
    }

    public class StaticModel : Component
    {
        private Material _material;
        public Model Model { get; set; }
        public void SetMaterial(Material material) => _material = material;
        public Material GetMaterial() => _material;
    }

    public class CustomGeometry : Component
    {
        public List<Vector3> Vertices { get; } = new List<Vector3>();
        public List<Color> Colors { get; } = new List<Color>();
        public Material Material { get; private set; }

        public void BeginGeometry(uint index, PrimitiveType type)
        {
            Vertices.Clear();
            Colors.Clear();
        }

        public void SetMaterial(Material material) => Material = material;
        public void DefineVertex(Vector3 vertex) => Vertices.Add(vertex);
        public void DefineColor(Color color) => Colors.Add(color);
        public void Commit() { }
    }

    public class Text3D : Component
    {
        public string Text { get; set; }
        public Color Color { get; private set; }
        public FaceCameraMode FaceCameraMode { get; set; }
        public void SetColor(Color color) => Color = color;
        public void SetFont(Font font, float size) { }
    }

    public struct IntVector2
    {
        public int X;
        public int Y;

        public IntVector2(int x, int y)
        {
            X = x;
            Y = y;
        }

        public static bool operator ==(IntVector2 a, IntVector2 b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(IntVector2 a, IntVector2 b) => !(a == b);
        public override bool Equals(object obj) => obj is IntVector2 v && v == this;
        public override int GetHashCode() => X * 397 ^ Y;
    }

    public struct Color
    {
        public float R, G, B, A;

        public Color(float r, float g, float b, float a = 1f)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public static readonly Color White = new Color(1, 1, 1);
        public static readonly Color Black = new Color(0, 0, 0);
        public static readonly Color Gray = new Color(0.5f, 0.5f, 0.5f);
        public static readonly Color Red = new Color(1, 0, 0);
        public static readonly Color Green = new Color(0, 1, 0);
        public static readonly Color Blue = new Color(0, 0, 1);
        public static readonly Color Magenta = new Color(1, 0, 1);
    }

    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Vector3(Vector3 v) : this(v.X, v.Y, v.Z) { }

        public static readonly Vector3 Up = new Vector3(0, 1, 0);
        public static readonly Vector3 UnitY = Up;

        public float Length => (float)Math.Sqrt(X * X + Y * Y + Z * Z);

        public void Normalize()
        {
            var length = Length;
            if (length > 0) this = this / length;
        }

        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        public static float Dot(Vector3 a, Vector3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator *(Vector3 a, float s) => new Vector3(a.X * s, a.Y * s, a.Z * s);
        public static Vector3 operator /(Vector3 a, float s) => new Vector3(a.X / s, a.Y / s, a.Z / s);
    }

    public struct Quaternion
    {
        public float W, X, Y, Z;

        public Quaternion(float w, float x, float y, float z)
        {
            W = w;
            X = x;
            Y = y;
            Z = z;
        }

        public static readonly Quaternion Identity = new Quaternion(1, 0, 0, 0);

        /// <summary>
        /// The angle is in degrees.
        /// </summary>
        public static Quaternion FromAxisAngle(Vector3 axis, float degrees)
        {
            axis.Normalize();
            var half = degrees * (float)Math.PI / 360f;
            var s = (float)Math.Sin(half);
            return new Quaternion((float)Math.Cos(half), axis.X * s, axis.Y * s, axis.Z * s);
        }

        public static Quaternion FromRotationTo(Vector3 from, Vector3 to)
        {
            from.Normalize();
            to.Normalize();
            var dot = Vector3.Dot(from, to);
            if (dot < -0.999999f)
            {
                var axis = Vector3.Cross(new Vector3(1, 0, 0), from);
                if (axis.Length < 1e-6f) axis = Vector3.Cross(new Vector3(0, 1, 0), from);
                return FromAxisAngle(axis, 180);
            }
            var c = Vector3.Cross(from, to);
            var q = new Quaternion(1 + dot, c.X, c.Y, c.Z);
            var n = (float)Math.Sqrt(q.W * q.W + q.X * q.X + q.Y * q.Y + q.Z * q.Z);
            return new Quaternion(q.W / n, q.X / n, q.Y / n, q.Z / n);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z,
            a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
            a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
            a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.X, q.Y, q.Z);
            var t = Vector3.Cross(u, v) * 2;
            return v + t * q.W + Vector3.Cross(u, t);
        }
    }
}
