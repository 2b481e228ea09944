/*
 * Turns keyboard, mouse and d-pad input into smoothed pan, yaw, elevation and zoom of the map
 * camera. After a minute without input, it switches to a view from a random environment object.
 * Input callbacks only write input fields or targets. Update then runs the idle check and the four
 * handlers, each easing the real transforms toward its target. Last, it places originalTransform's
 * parent on an orbit around this object from _horizontalAngle, the yaw and _cameraDistance.
 * SetDefaultValues must run before ResetCamera is useful, because it derives the map bounds, the
 * default centre and both distances from MapManager's grid.
 */
using System.Collections.Generic;
using Classes;
using Environment;
using GridSystem;
using Managers;
using UnityEngine;
using UnityEngine.InputSystem;

namespace CameraControl
{
    public class CameraController : MonoBehaviour
    {
        /// <summary>
        /// Set once in Awake from the operating system string. On Mac it selects larger mouse
        /// multipliers and a larger dead zone.
        /// </summary>
        private bool isMac;

        [SerializeField]
        private Transform positionPivot;

        [SerializeField] private Transform originalTransform;


        /// <summary>
        /// Created and bound in Awake, which Unity runs before OnEnable enables it.
        /// </summary>
        private PlayerControls _playerControls;

        
        #region --Screen AFK Prevent--

        /// <summary>
        /// True while the POV camera is shown, so AfkControl switches only when the state changes
        /// instead of every frame.
        /// </summary>
        private bool _inPov;
        /// <summary>
        /// Set while the POV key is held; AfkControl then leaves the view alone, so idle time
        /// cannot open or close it.
        /// </summary>
        private bool _manuelPov;

        // ReSharper disable InconsistentNaming
        [SerializeField]
        private Camera povCamera;
        // ReSharper restore InconsistentNaming

        private const float ScreenSaverEnableTime = 60f;

        #endregion



        #region --Parameters--

        #region Movement

        [Space(20f), Header("Movement")] [SerializeField]
        private float moveSpeed;

        [SerializeField] private float moveCompletionSpeed;

        /// <summary>
        /// Map bounds on the ground plane; the y component holds the world z limit. Both are set in
        /// SetDefaultValues.
        /// </summary>
        private Vector2 _minPos, _maxPos;
        /// <summary>
        /// Mouse pan delta from the latest event, already scaled by sensitivity; unlike the key
        /// input, it is not multiplied by deltaTime.
        /// </summary>
        private Vector2 _moveInput;
        /// <summary>
        /// The held keyboard inputs (this one, _keyRotateInput and _keyZoomInput) are kept per
        /// second; the handlers scale them by the deltaTime of the frame they are applied in.
        /// </summary>
        private Vector2 _keyMoveInput;
        /// <summary>
        /// Ground target that MovementHandler eases toward; d-pad steps, LookAt and ResetCamera
        /// write it directly.
        /// </summary>
        private Vector3 _newPosition;
        private Vector3 _defaultPosition;
        /// <summary>
        /// Per-axis dead zone that OnMouseMoveInput overwrites before each use: 1.5 on Mac, 0.5
        /// elsewhere.
        /// </summary>
        private float mouseMovementIgnoreTolerance = 0.3f;
        /// <summary>
        /// Allows one d-pad step per press: a step clears it, and it is set again only when the
        /// d-pad input is cancelled.
        /// </summary>
        private bool _dPadReady = true;

        #endregion

        #region Vertical Rotation
        [Space(20f), Header("Vertical Rotation")]
        [SerializeField] private float verticalRotateSpeed;

        [SerializeField] private float rotateCompletionSpeed;
        [SerializeField] private float defVerticalAngle;

        private float _rotateInput;
        private float _keyRotateInput;
        /// <summary>
        /// Accumulated target yaw that RotationHandler eases transform.rotation toward.
        /// </summary>
        private Quaternion _newRotation;
        private Quaternion _defaultRotation;
        #endregion

        #region Zoom

        [Space(20f), Header("Zoom")] [SerializeField]
        private float zoomSpeed;

        [SerializeField] private float zoomCompletionSpeed;
        [SerializeField] private float keyboardZoomSpeed = 100f;

        private float _zoomInput;
        private float _keyZoomInput;
        /// <summary>
        /// Distance the rig parent backs away from this object along its view line, derived from
        /// the map size.
        /// </summary>
        private float _cameraDistance;
        /// <summary>
        /// How far in front of originalTransform the camera sits when _newZoom is 0.
        /// </summary>
        private float _maxZoom;

        /// <summary>
        /// Zoom target clamped to 0..1. At 1 the camera sits at originalTransform, the farthest
        /// point; at 0 it sits _maxZoom in front of it.
        /// </summary>
        private float _newZoom;

        [SerializeField] private float cameraDistanceMultiplier = 40f;
        [SerializeField] private float maxZoomMultiplier = 30f;

        #endregion

        #region Horizontal Rotate

        [Space(20f), Header("Horizontal Rotate")] [SerializeField]
        private float horizontalRotateSpeed;

        [Range(1, 89), SerializeField] private float minAngle;
        [Range(1, 89), SerializeField] private float maxAngle;

        [Range(1, 89), SerializeField] private float defHorizontalAngle = 30f;


        /// <summary>
        /// Elevation of the view in degrees, kept between minAngle and maxAngle by
        /// HorizontalRotateHandler.
        /// </summary>
        private float _horizontalAngle;
        private float _horizontalRotateInput;

        #endregion

        #endregion


        /// <summary>
        /// Mirrors the last SetActiveControls call; OnEnable and OnDisable do not change it.
        /// </summary>
        public bool Active { get; private set; } = true;


        /// <summary>
        /// Set to the first controller that wakes; later controllers still run but cannot be
        /// reached through Instance.
        /// </summary>
        public static CameraController Instance { get; private set; }


        /// <summary>
        /// Values inside the dead zone are zeroed per axis. On Windows, a delta of (0.4, 2) becomes
        /// (0, 2), and with sensitivity 1 it becomes (0, 2 × 0.002 × 1.05) = (0, 0.0042). The pan
        /// is cancelled outright while the last click was on a card.
        /// </summary>
        private void OnMouseMoveInput(InputAction.CallbackContext context)
        {
            mouseMovementIgnoreTolerance = isMac ? 1.5f : 0.5f;

            if (MapManager.Instance.LastClickedObjectIsCard)
            {
                _moveInput.x = 0;
                _moveInput.y = 0;
                return;
            }

            float x = context.ReadValue<Vector2>().x;
            float y = context.ReadValue<Vector2>().y;

            x = Mathf.Abs(x) > mouseMovementIgnoreTolerance ? x : 0f;
            y = Mathf.Abs(y) > mouseMovementIgnoreTolerance ? y : 0f;

            var sensitivity = SettingsManager.Instance.MouseSensitive + 0.05f;
            var multipler = isMac ? 0.01f : 0.002f;

            _moveInput.x = x * multipler * sensitivity;
            _moveInput.y = y * multipler * sensitivity;
        }

        private void OnMoveInput(InputAction.CallbackContext context)
        {
            _keyMoveInput.x = context.ReadValue<Vector2>().x;
            _keyMoveInput.y = context.ReadValue<Vector2>().y;
        }

        /// <summary>
        /// Each press adds one 8-unit step to the target, turned by the camera yaw plus 89 degrees
        /// through RotateVector2Int. While _dPadReady is false or MapManager is active, a zero step
        /// is added and _dPadReady is still cleared.
        /// </summary>
        private void OnDpadMoveInput(InputAction.CallbackContext context)
        {
            var direction = context.ReadValue<Vector2>();

            if (!_dPadReady || MapManager.Instance.Active)
            {
                direction = Vector2.zero;
            }
            else
            {
                direction = ExtensionMethods.RotateVector2Int(direction, transform.eulerAngles.y + 89f);
            }

            direction *= 8f;
            _dPadReady = false;
            _newPosition += new Vector3(direction.x, 0f, direction.y);
        }

        private void OnRotateInput(InputAction.CallbackContext context)
        {
            _keyRotateInput = context.ReadValue<float>();
        }

        /// <summary>
        /// Mouse yaw is applied per event like _moveInput: value × 0.005 × (sensitivity + 0.05).
        /// The added 0.05 keeps a small response at sensitivity 0.
        /// </summary>
        private void OnMouseRotateInput(InputAction.CallbackContext context)
        {
            var sensitivity = SettingsManager.Instance.MouseSensitive + 0.05f;
            _rotateInput = context.ReadValue<float>() * 0.005f * sensitivity;
        }

        private void OnHorizontalRotateInput(InputAction.CallbackContext context)
        {
            _horizontalRotateInput = context.ReadValue<float>();
        }

        /// <summary>
        /// Key zoom is scaled by keyboardZoomSpeed as a percentage, so the default of 100 leaves
        /// the axis value unchanged; ZoomHandler applies deltaTime.
        /// </summary>
        private void OnZoomInput(InputAction.CallbackContext context)
        {
            _keyZoomInput = context.ReadValue<float>() * keyboardZoomSpeed / 100;
        }
        /// <summary>
        /// Scroll zoom is multiplied by 0.02 on Mac and 0.5 elsewhere, then by the sensitivity plus
        /// 0.05.
        /// </summary>
        private void OnMouseZoomInput(InputAction.CallbackContext context)
        {
            var sensitivity = SettingsManager.Instance.MouseSensitive;
            var multiplier = isMac ? 0.02f : 0.5f;
            _zoomInput = context.ReadValue<float>() * multiplier * (sensitivity + 0.05f);
        }

        /// <summary>
        /// Started, performed and canceled of each axis all go to the same handler, so the stored
        /// input returns to zero when the control is released.
        /// </summary>
        private void Awake()
        {
            isMac = SystemInfo.operatingSystem.Contains("Mac OS");

            if (Instance == null)
            {
                Instance = this;
            }

            _playerControls = new PlayerControls();

            #region --Mouse Event Binding--

            _playerControls.CameraMouse.MovementMouse.started += OnMouseMoveInput;
            _playerControls.CameraMouse.MovementMouse.performed += OnMouseMoveInput;
            _playerControls.CameraMouse.MovementMouse.canceled += OnMouseMoveInput;

            _playerControls.CameraMouse.ZoomMouse.started += OnMouseZoomInput;
            _playerControls.CameraMouse.ZoomMouse.performed += OnMouseZoomInput;
            _playerControls.CameraMouse.ZoomMouse.canceled += OnMouseZoomInput;

            _playerControls.CameraMouse.RotateMouse.started += OnMouseRotateInput;
            _playerControls.CameraMouse.RotateMouse.performed += OnMouseRotateInput;
            _playerControls.CameraMouse.RotateMouse.canceled += OnMouseRotateInput;

            _playerControls.CameraMouse.HorizontalRotateMouse.started += OnHorizontalRotateInput;
            _playerControls.CameraMouse.HorizontalRotateMouse.performed += OnHorizontalRotateInput;
            _playerControls.CameraMouse.HorizontalRotateMouse.canceled += OnHorizontalRotateInput;

            #endregion

            #region --Keyboard Events Binding--

            _playerControls.CameraInputs.Movement.started += OnMoveInput;
            _playerControls.CameraInputs.Movement.performed += OnMoveInput;
            _playerControls.CameraInputs.Movement.canceled += OnMoveInput;

            _playerControls.CameraInputs.DpadMove.started += OnDpadMoveInput;
            // Only release re-arms the d-pad, so holding it gives a single step.
            _playerControls.CameraInputs.DpadMove.canceled += _ =>
            {
                _dPadReady = true;
            };

            _playerControls.CameraInputs.PovKey.started += _ =>
            {
                _manuelPov = true;
                LookFromEnvironmentObjectPov();
            };

            _playerControls.CameraInputs.PovKey.canceled += _ =>
            {
                _manuelPov = false;
                DisablePov();
            };

            _playerControls.CameraInputs.Zoom.started += OnZoomInput;
            _playerControls.CameraInputs.Zoom.performed += OnZoomInput;
            _playerControls.CameraInputs.Zoom.canceled += OnZoomInput;

            _playerControls.CameraInputs.Rotate.started += OnRotateInput;
            _playerControls.CameraInputs.Rotate.performed += OnRotateInput;
            _playerControls.CameraInputs.Rotate.canceled += OnRotateInput;

            _playerControls.CameraInputs.HorizontalRotate.started += OnHorizontalRotateInput;
            _playerControls.CameraInputs.HorizontalRotate.performed += OnHorizontalRotateInput;
            _playerControls.CameraInputs.HorizontalRotate.canceled += OnHorizontalRotateInput;

            _playerControls.CameraInputs.ResetCamera.started += _ => ResetCamera();

            #endregion
        }

        private void OnEnable()
        {
            _playerControls.Enable();
        }

        private void OnDisable()
        {
            _playerControls.Disable();
        }

        /// <summary>
        /// SetDefaultValues resets only the targets. The following ResetCamera also snaps
        /// originalTransform onto its parent, and the orbit is placed once before the first Update.
        /// </summary>
        private void Start()
        {
            SetDefaultValues();
            ResetCamera();
            UpdateDefaultCameraPosition();
        }

        /// <summary>
        /// The orbit is recomputed after the handlers, so it uses this frame's position, yaw and
        /// elevation.
        /// </summary>
        private void Update()
        {
            AfkControl();

            MovementHandler();
            RotationHandler();
            ZoomHandler();
            HorizontalRotateHandler();
            
            UpdateDefaultCameraPosition();
        }

        public void SetActiveControls(bool active)
        {
            if (active)
            {
                _playerControls.Enable();
            }
            else
            {
                _playerControls.Disable();
            }

            Active = active;
        }

        /// <summary>
        /// Idle time over 60 seconds opens the POV view once, and any newer input closes it. At
        /// exactly 60 seconds neither branch runs, and a held POV key overrides both.
        /// </summary>
        private void AfkControl()
        {
            if (_manuelPov) return;

            var idleTime = InputManager.TimeSinceLastInput;

            if (idleTime > ScreenSaverEnableTime)
            {
                if(_inPov) return;
                LookFromEnvironmentObjectPov();
            }
            else if (idleTime < ScreenSaverEnableTime)
            {
                if(!_inPov) return;
                DisablePov();
            }
        }

        public void LookAt(Vector3 position)
        {
            _newPosition = position;
        }

        /// <summary>
        /// Returns without change when no environment object is active. Otherwise it parents the
        /// POV camera to a random object's camPos with zero local offset and rotation, so the view
        /// moves with that point.
        /// </summary>
        public void LookFromEnvironmentObjectPov()
        {
            List<EnvironmentObject> environmentObjects = EnvironmentManager.Instance.GetAllActiveObjects();

            if (environmentObjects.Count < 1) return;

            _inPov = true;
            povCamera.gameObject.SetActive(true);
            
            EnvironmentObject selectedObject = environmentObjects.PickRandom<EnvironmentObject>();
            povCamera.transform.SetParent(selectedObject.camPos);
            povCamera.transform.localPosition = Vector3.zero;
            povCamera.transform.localEulerAngles = Vector3.zero;
        }

        private void DisablePov()
        {
            _inPov = false;
            povCamera.gameObject.SetActive(false);
        }

        /// <summary>
        /// Places the rig parent above this object at elevation _horizontalAngle, using the offset
        /// (cot a·sin yaw, 1, cot a·cos yaw), whose rise over run is 1 / cot a = tan a. For a = 45
        /// and yaw 0 the offset is (0, 1, 1). The parent then looks at this object and backs off
        /// _cameraDistance along that line.
        /// </summary>
        private void UpdateDefaultCameraPosition()
        {
            float horizontalRotationInRad = _horizontalAngle * Mathf.PI / 180f;
            float verticalRotationInRad = transform.eulerAngles.y * Mathf.PI / 180f;
            float cotangent = 1f / Mathf.Tan(horizontalRotationInRad);
            float x = cotangent * Mathf.Sin(verticalRotationInRad);
            float y = cotangent * Mathf.Cos(verticalRotationInRad);

            var tPos = transform.position;
            var parent = originalTransform.parent;
            parent.position = tPos + new Vector3(x, 1, y);
            parent.LookAt(tPos);
            parent.position -= parent.forward * _cameraDistance;
        }

        private void HorizontalRotateHandler()
        {
            _horizontalAngle += _horizontalRotateInput * horizontalRotateSpeed * Time.deltaTime;
            _horizontalAngle = Mathf.Clamp(_horizontalAngle, minAngle, maxAngle);
        }

        /// <summary>
        /// Pan speed grows with zoom-out: the factor is 1.2 at _newZoom 1 and 0.2 at 0, so panning
        /// is six times faster fully zoomed out. The input is subtracted, moving the camera against
        /// the input direction. The target is clamped to the map bounds with y forced to 0 before
        /// the transform eases toward it.
        /// </summary>
        private void MovementHandler()
        {
            var t = transform;
            float distanceMultiplier = _newZoom + 0.2f;
            var moveInput = _moveInput + _keyMoveInput * Time.deltaTime;
            _newPosition -= (t.forward * moveInput.y + t.right * moveInput.x) * (moveSpeed * distanceMultiplier);
            float xPos = Mathf.Clamp(_newPosition.x, _minPos.x, _maxPos.x);
            float yPos = Mathf.Clamp(_newPosition.z, _minPos.y, _maxPos.y);
            _newPosition = new Vector3(xPos, 0f, yPos);

            transform.position = Vector3.Lerp(transform.position, _newPosition, moveCompletionSpeed * Time.deltaTime);
        }

        /// <summary>
        /// Adds this frame's yaw about the up axis to the target, then eases the transform toward
        /// it at rotateCompletionSpeed per second.
        /// </summary>
        private void RotationHandler()
        {
            _newRotation *= Quaternion.Euler(Vector3.up * ((_rotateInput + _keyRotateInput * Time.deltaTime) * verticalRotateSpeed));

            transform.rotation =
                Quaternion.Lerp(transform.rotation, _newRotation, rotateCompletionSpeed * Time.deltaTime);
        }

        /// <summary>
        /// The zoom point lies between originalTransform and _maxZoom in front of it. positionPivot
        /// eases toward that point and toward originalTransform's rotation, so the orbit set by
        /// UpdateDefaultCameraPosition reaches the camera smoothly.
        /// </summary>
        private void ZoomHandler()
        {
            _newZoom += (_zoomInput + _keyZoomInput * Time.deltaTime) * zoomSpeed;
            _newZoom = Mathf.Clamp(_newZoom, 0f, 1f);
            var cameraTransform = originalTransform;
            var p = cameraTransform.position;


            var newPositionZoom = Vector3.Lerp(p + cameraTransform.forward * _maxZoom, p, _newZoom);

            positionPivot.position =
                Vector3.Lerp(positionPivot.position, newPositionZoom, zoomCompletionSpeed * Time.deltaTime);

            positionPivot.rotation = Quaternion.Lerp(positionPivot.rotation, originalTransform.rotation,
                zoomCompletionSpeed * Time.deltaTime);
        }

        /// <summary>
        /// The larger map side, clamped to 1..25, scales both distances: a 30×20 map gives 25, so
        /// the default multipliers yield _cameraDistance 1000 and _maxZoom 750. With a 10×8 map,
        /// cell size 2 and the pivot at the origin, the bounds run to (20, 16) and the default
        /// centre is (10, 0, 8).
        /// </summary>
        public void SetDefaultValues()
        {
            _horizontalAngle = defHorizontalAngle;

            var mapManager = MapManager.Instance;
            Vector2Int mapSize = mapManager.GridMap.GetMapSize();

            int size = mapSize.x > mapSize.y ? mapSize.x : mapSize.y;
            _cameraDistance = Mathf.Clamp(size, 1, 25) * cameraDistanceMultiplier;
            _maxZoom = maxZoomMultiplier * Mathf.Clamp(size, 1, 25);

            _minPos = new Vector2(GridMap.Pivot.x, GridMap.Pivot.z);
            _maxPos = Vector2.one * mapSize * mapManager.GridMap.GetCellSize() + _minPos;

            _defaultPosition = new Vector3(_maxPos.x + _minPos.x, 0, _maxPos.y + _minPos.y) / 2f;

            _defaultRotation = Quaternion.Euler(Vector3.up * defVerticalAngle);

            ResetCamera(false);
        }

        /// <summary>
        /// Sets every target back to its default, with _newZoom at 1 for full zoom-out, and the
        /// transforms then ease there. Only with instantly does originalTransform also snap back
        /// onto its parent.
        /// </summary>
        public void ResetCamera(bool instantly = true)
        {
            _newPosition = _defaultPosition;
            _newRotation = _defaultRotation;
            _newZoom = 1f;
            _horizontalAngle = defHorizontalAngle;
            if (!instantly) return;
            originalTransform.localPosition = Vector3.zero;
            originalTransform.localRotation = Quaternion.identity;
        }
    }
}
