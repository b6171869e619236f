// Stand-in for the GoKit tween library: real tweens of position, path and scale, advanced each frame by a hidden driver.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GoEaseType { Linear, CubicIn, CubicInOut }

public class GoSpline
{
    readonly Vector3[] nodes;

    public GoSpline(Vector3[] nodes) { this.nodes = nodes; }

    // A Bezier curve over the nodes: two give a line, three a quadratic, four a cubic curve.
    internal Vector3 getPointOnPath(float t)
    {
        var p = (Vector3[])nodes.Clone();
        for (int n = p.Length - 1; n > 0; n--)
            for (int i = 0; i < n; i++)
                p[i] = p[i] + (p[i + 1] - p[i]) * t;
        return p[0];
    }
}

public class GoTweenConfig
{
    internal enum Kind { Position, Path, Scale }

    internal class Property
    {
        public Kind kind;
        public Vector3 start, end;
        public bool relative;
        public GoSpline path;
    }

    internal readonly List<Property> properties = new List<Property>();
    internal GoEaseType easeType = GoEaseType.Linear;

    public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
    {
        properties.Add(new Property { kind = Kind.Position, end = endValue, relative = isRelative });
        return this;
    }

    public GoTweenConfig positionPath(GoSpline path)
    {
        properties.Add(new Property { kind = Kind.Path, path = path });
        return this;
    }

    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
    {
        properties.Add(new Property { kind = Kind.Scale, end = endValue, relative = isRelative });
        return this;
    }

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        this.easeType = easeType;
        return this;
    }
}

public abstract class AbstractGoTween
{
    public float duration;
    public float totalElapsedTime;
    public bool isPlaying;
    public bool isComplete;
    Action<AbstractGoTween> onComplete;

    public void setOnCompleteHandler(Action<AbstractGoTween> onComplete) { this.onComplete = onComplete; }

    public void play() { isPlaying = true; }

    // Advances the tween; returns true once it is done: complete, or its target is gone.
    internal abstract bool update(float deltaTime);

    internal void finish()
    {
        isPlaying = false;
        if (isComplete && onComplete != null)
            onComplete(this);
    }
}

public class GoTween : AbstractGoTween
{
    public Transform target;
    public GoEaseType easeType;
    readonly List<GoTweenConfig.Property> properties;

    public GoTween(Transform target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        easeType = config.easeType;
        properties = config.properties;
        foreach (var p in properties)
        {
            // Start values are captured when the tween is built, whereas GoKit captures them when
            // the tween first updates, so a move of the target in between is lost here.
            p.start = p.kind == GoTweenConfig.Kind.Scale ? target.localScale : target.position;
            if (p.relative)
                p.end = p.start + p.end;
        }
        isPlaying = true;
    }

    internal override bool update(float deltaTime)
    {
        var t = target;
        if (t == null)
            return true;
        if (!isPlaying)
            return false;
        totalElapsedTime += deltaTime;
        float f = duration <= 0f ? 1f : Math.Min(totalElapsedTime / duration, 1f);
        float e = Ease(easeType, f);
        foreach (var p in properties)
        {
            if (p.kind == GoTweenConfig.Kind.Path)
                t.position = p.path.getPointOnPath(e);
            else if (p.kind == GoTweenConfig.Kind.Position)
                t.position = p.start + (p.end - p.start) * e;
            else
                t.localScale = p.start + (p.end - p.start) * e;
        }
        isComplete = f >= 1f;
        return isComplete;
    }

    static float Ease(GoEaseType type, float t)
    {
        switch (type)
        {
            case GoEaseType.CubicIn:
                return t * t * t;
            case GoEaseType.CubicInOut:
                return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(2f - 2f * t, 3) / 2f;
            default:
                return t;
        }
    }
}

public static class Go
{
    static readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();
    static GoDriver driver;

    public static GoTween to(Transform target, float duration, GoTweenConfig config)
    {
        if (driver == null)
        {
            var host = new GameObject("GoKit");
            UnityEngine.Object.DontDestroyOnLoad(host);
            driver = host.AddComponent<GoDriver>();
        }
        var tween = new GoTween(target, duration, config);
        tweens.Add(tween);
        return tween;
    }

    internal static void update(float deltaTime)
    {
        foreach (var tween in tweens.ToArray())
        {
            if (tween.update(deltaTime))
            {
                tweens.Remove(tween);
                tween.finish();
            }
        }
    }
}

internal class GoDriver : MonoBehaviour
{
    void Update()
    {
        Go.update(Time.deltaTime);
    }
}

public static class GoKitTweenExtensions
{
    public static GoTween scaleTo(this Transform self, float duration, float endValue, bool isRelative = false)
    {
        return Go.to(self, duration, new GoTweenConfig().scale(new Vector3(endValue, endValue, endValue), isRelative));
    }
}
