/*
 * Eases the focus distance of the depth of field on the sibling post-processing controller toward
 * a target's depth every frame. It uses a spring and damper whose stiffness is speed squared.
 */
using UnityEngine;

namespace UnityEngine.PostProcessing.Utilities
{
    [RequireComponent(typeof(PostProcessingController))]
    public class FocusPuller : MonoBehaviour
    {
        [SerializeField] Transform _target;
        PostProcessingController _controller;
        float _velocity;

        [SerializeField] float _offset = 0f;
        [SerializeField] float _speed = 10f;

        public Transform target
        {
            get { return _target; }
            set { _target = value; }
        }

        public float offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        public float speed
        {
            get { return _speed; }
            // The lower bound of 0.01 keeps the spring from stopping.
            set { _speed = Mathf.Max(0.01f, value); }
        }

        void Start()
        {
            _controller = GetComponent<PostProcessingController>();
        }

        void OnValidate()
        {
            // Writing through the property runs its clamp on values edited in the inspector.
            speed = _speed;
        }

        void Update()
        {
            // With no target, the focus distance is left as it is.
            if (_target == null)
                return;

            var distance = _controller.depthOfField.focusDistance;
            // Depth along the camera's forward axis, not straight-line distance, so a target off
            // to the side focuses at its depth, plus the offset.
            var pos = Vector3.Dot(_target.position - transform.position, transform.forward) + _offset;

            float dt = Time.deltaTime;
            // Implicit integration of the spring keeps large frame times stable. Example: speed
            // 10, dt 0.02, focus 5, target depth 3, velocity 0 gives vo = -4 and po = 1.2.
            float vo = _velocity - (distance - pos) * _speed * _speed * dt;
            float po = 1f + _speed * dt;

            // Continuing the example: velocity = -4 / 1.44 ≈ -2.78, so focus moves to about 4.944.
            _velocity = vo / (po * po);

            float dest = distance + _velocity * dt;
            _controller.depthOfField.focusDistance = dest;
        }
    }
}
