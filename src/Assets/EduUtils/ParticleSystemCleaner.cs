using EduUtils.Events;
using UnityEngine;
using UnityEngine.Events;

namespace EduUtils.Visual
{
    /// <summary>
    /// Tells when its particle system is done, then destroys its object.
    /// </summary>
    public class ParticleSystemCleaner : MonoBehaviour
    {
        public event UnityAction<ParticleSystemEvent> ParticleSystemDone;

        private ParticleSystem system;

        void Awake()
        {
            system = GetComponent<ParticleSystem>();
        }

        void Update()
        {
            if (system.IsAlive())
            {
                return;
            }
            ParticleSystemDone?.Invoke(new ParticleSystemEvent());
            Destroy(gameObject);
        }
    }
}
