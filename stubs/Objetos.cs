// Stand-in for the Unity engine, not the engine: objects, components and transforms, with only
// the members that the game's scripts, its start and its tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destruido;

        /// <summary>
        /// As in Unity, a destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNulo = a is null || a.destruido;
            bool bNulo = b is null || b.destruido;
            return aNulo || bNulo ? aNulo && bNulo : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Takes the object out of the scene with its components and children.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj.transform.padre is null)
            {
                Motor.Raices.Remove(obj);
            }
            else
            {
                obj.transform.padre.hijos.Remove(obj.transform);
            }
            obj.Marcar();
        }

        /// <summary>
        /// Copies the object with its children and its components' fields, places the copy in the
        /// scene and wakes it.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copia = original.Copiar(null);
            copia.transform.Girar(copia.transform.position, rotation.angulo - original.transform.rotacion.angulo);
            copia.transform.position = position;
            copia.Despertar();
            return copia;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> componentes = new List<Component>();

        /// <summary>
        /// A new object is a root of the scene, as in Unity.
        /// </summary>
        public GameObject()
        {
            transform = new Transform();
            Agregar(transform);
            Motor.Raices.Add(this);
        }

        public Transform transform { get; }

        /// <summary>
        /// A behaviour added to an object of the scene wakes at once; one added to a prefab does not.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T componente = new T();
            Agregar(componente);
            if (componente is MonoBehaviour comportamiento && Motor.Raices.Contains(this))
            {
                comportamiento.Llamar("Awake");
            }
            return componente;
        }

        public T GetComponent<T>() where T : Component
        {
            return componentes.OfType<T>().FirstOrDefault();
        }

        void Agregar(Component componente)
        {
            componente.gameObject = this;
            componentes.Add(componente);
        }

        internal void Marcar()
        {
            destruido = true;
            foreach (Component componente in componentes)
            {
                componente.destruido = true;
            }
            foreach (Transform hijo in transform.hijos)
            {
                hijo.gameObject.Marcar();
            }
        }

        internal GameObject Copiar(Transform padre)
        {
            GameObject copia = new GameObject();
            copia.transform.posicion = transform.posicion;
            copia.transform.rotacion = transform.rotacion;
            if (padre != null)
            {
                copia.transform.SetParent(padre);
            }
            foreach (Component componente in componentes.Where(c => !(c is Transform)))
            {
                copia.Agregar(componente.Clonar());
            }
            foreach (Transform hijo in transform.hijos)
            {
                hijo.gameObject.Copiar(copia.transform);
            }
            return copia;
        }

        internal void Despertar()
        {
            foreach (MonoBehaviour comportamiento in componentes.OfType<MonoBehaviour>())
            {
                comportamiento.Llamar("Awake");
            }
            foreach (Transform hijo in transform.hijos)
            {
                hijo.gameObject.Despertar();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        internal Component Clonar()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class MonoBehaviour : Component
    {
        public bool enabled = true;
        internal bool iniciado;

        /// <summary>
        /// The scripts' messages are private, so they are found by name, as the engine does.
        /// </summary>
        internal void Llamar(string mensaje)
        {
            GetType().GetMethod(mensaje, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    /// <summary>
    /// Holds world positions; a parent's move or turn carries its children along.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Vector3 posicion;
        internal Quaternion rotacion;
        internal Transform padre;
        internal List<Transform> hijos = new List<Transform>();

        public Vector3 position
        {
            get { return posicion; }
            set
            {
                Vector3 cambio = value - posicion;
                posicion = value;
                foreach (Transform hijo in hijos)
                {
                    hijo.position += cambio;
                }
            }
        }

        /// <summary>
        /// Keeps the world position, as Unity does by default.
        /// </summary>
        public void SetParent(Transform parent)
        {
            Motor.Raices.Remove(gameObject);
            padre = parent;
            parent.hijos.Add(this);
        }

        /// <summary>
        /// Turns about the z axis only: the board lies in the x-y plane.
        /// </summary>
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Girar(point, axis.z * angle);
        }

        internal void Girar(Vector3 punto, float grados)
        {
            posicion = punto + new Quaternion { angulo = grados } * (posicion - punto);
            rotacion.angulo += grados;
            foreach (Transform hijo in hijos)
            {
                hijo.Girar(punto, grados);
            }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            return posicion + rotacion * position;
        }

        public IEnumerator GetEnumerator()
        {
            return hijos.GetEnumerator();
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }
    }

    /// <summary>
    /// A turn about the z axis, in degrees.
    /// </summary>
    public struct Quaternion
    {
        internal float angulo;

        public static Quaternion identity
        {
            get { return new Quaternion(); }
        }

        public static Vector3 operator *(Quaternion giro, Vector3 v)
        {
            double radianes = giro.angulo * Math.PI / 180;
            double cos = Math.Cos(radianes);
            double sin = Math.Sin(radianes);
            return new Vector3((float)(v.x * cos - v.y * sin), (float)(v.x * sin + v.y * cos), v.z);
        }
    }
}
