// The host's Resources and prefabs (cars, levels, explosion, input and UI prefabs), built with
// PlayerLoop.BuildAsset so they never run. Art and sound are blank placeholders.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using RALNEDEX;

namespace Example
{
    // A pedal's or arrow's EventTrigger: pointer down sets a float property of target to 1, up to
    // 0. As target is a field, a prefab's clone calls the clone's component.
    public class PointerSetter : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// The component whose property Set writes. A null target makes every pointer event throw a
        /// NullReferenceException from GetType.
        /// </summary>
        public Component target;
        /// <summary>
        /// Must name a public property on target's type that accepts a boxed float, such as
        /// BrakeInput or ThrottleInput as Pedal wires them. A name that matches nothing makes
        /// GetProperty return null, and the SetValue call then throws.
        /// </summary>
        public string property;

        /// <summary>
        /// Full value while the pointer is held; nothing ramps, so a pressed pedal jumps straight
        /// to 1.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            Set(1f);
        }

        /// <summary>
        /// Only the up event brings the property back to 0, so a press with no matching release
        /// leaves it at 1.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            Set(0f);
        }

        private void Set(float value)
        {
            // The lookup runs on every event rather than being cached, so a change to property
            // takes effect on the next press. GetProperty with only a name finds public members
            // only.
            PropertyInfo info = target.GetType().GetProperty(property);
            // SetValue boxes the float, so a property whose type cannot take a float throws here.
            info.SetValue(target, value, null);
        }
    }

    public static partial class Host
    {
        // Layers; obstacles stay on 0. OpponentLayer is set by MultiplayerSpawnController.
        public const int CrashLayer = 8;
        /// <summary>
        /// Layer numbers must stay below 32, because Register loops over layers 0 to 31 to cut
        /// OpponentLayer off. Register also stops CrashLayer from colliding with SpotLayer and
        /// PickupLayer.
        /// </summary>
        public const int SpotLayer = 9;
        public const int CarLayer = 10;
        public const int OpponentLayer = 11;
        public const int PickupLayer = 12;

        /// <summary>
        /// The order matters: RegisterResources builds the cars in this order, and the main menu
        /// loads CarNames[0] as its default car. Each name becomes part of the Resources key
        /// "Cars/" plus the name, so renaming one changes its key.
        /// </summary>
        public static readonly string[] CarNames = { "Sport Coupe", "Sport Roadster", "Truck" };

        /// <summary>
        /// Only Explosion is registered under a Resources key; the other prefabs are reached
        /// through these fields. Gun and EndPointIndicator are assigned in RegisterResources before
        /// RegisterLevels is called, and Level reads both.
        /// </summary>
        public static GameObject Explosion;
        public static GameObject Gun;
        public static GameObject EndPointIndicator;
        /// <summary>
        /// The scene builders read these: IndicatorPrefab in Game and Race, the two level buttons
        /// in Garage, RoomButton in Lobby. They stay null until RegisterResources runs.
        /// </summary>
        public static GameObject IndicatorPrefab;
        public static GameObject LevelButton;
        public static GameObject LockedLevelButton;
        public static GameObject RoomButton;
        // The input prefabs: tilt, arrows right, arrows left, wheel right, wheel left.
        public static GameObject[] Inputs = new GameObject[5];

        // An object at a local position, turned by yaw degrees about Y.
        public static GameObject Go(string name, Transform parent, Vector3 position = default(Vector3), float yaw = 0f)
        {
            // Place parents the object first, and the yaw is then set as localRotation, so it is
            // relative to the parent. Spot passes -90, which turns the spot's local +x onto the
            // parent's +z.
            GameObject go = Place(new GameObject(name), parent, position);
            go.transform.localRotation = Quaternion.Euler(0f, yaw, 0f);
            return go;
        }

        /// <summary>
        /// Shared by Go and Ui. SetParent with worldPositionStays false keeps the local values
        /// instead of compensating for the parent. localPosition is written after parenting, so
        /// position is read in the parent's space. A null parent leaves the object at the scene
        /// root, where local and world coordinates agree.
        /// </summary>
        static GameObject Place(GameObject go, Transform parent, Vector3 position)
        {
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            go.transform.localPosition = position;
            return go;
        }

        /// <summary>
        /// Makes one child per name, in the same order, each at the parent's origin with no
        /// rotation; an empty names list gives an empty array. The car's light groups and saloon
        /// objects are built this way.
        /// </summary>
        public static GameObject[] Objs(Transform parent, params string[] names)
        {
            GameObject[] objects = new GameObject[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                objects[i] = Go(names[i], parent);
            }
            return objects;
        }

        /// <summary>
        /// Each call creates its own GameObject, so two Comp calls never share an object; with a
        /// null parent the object is a root.
        /// </summary>
        public static T Comp<T>(string name, Transform parent) where T : Component
        {
            return Go(name, parent).AddComponent<T>();
        }

        // A UI object at a screen position (pixels, 1920 x 1080) of the given size.
        public static GameObject Ui(string name, Transform parent, float x, float y, float w, float h)
        {
            // The RectTransform is passed to the constructor, so the object's transform already is
            // one and the cast on the next line holds. x and y go into localPosition, so they are
            // offsets from the parent: the arrow pedals at -80 and 80 sit on either side of their
            // ArrowsInput object.
            GameObject go = Place(new GameObject(name, typeof(RectTransform)), parent, new Vector3(x, y, 0f));
            ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
            return go;
        }

        public static GameObject Panel(string name, Transform parent, bool active)
        {
            // Covers 1920 by 1080 at the parent's origin. With active false the panel is built
            // hidden, as the level list, tutorial and result panels are.
            GameObject go = Ui(name, parent, 0f, 0f, 1920f, 1080f);
            go.SetActive(active);
            return go;
        }

        public static Text Label(string name, Transform parent, string text, float x = 0f, float y = 0f)
        {
            // Always a 300 by 40 box; only the text and the position vary.
            Text label = Ui(name, parent, x, y, 300f, 40f).AddComponent<Text>();
            label.text = text;
            return label;
        }

        // A button showing caption that calls onClick, as wired in the editor.
        public static Button Btn(string name, Transform parent, string caption, float x, float y, UnityAction onClick)
        {
            // Fixed at 200 by 60, with the Image added before the Button. The caption goes on a
            // child named Text; Commands.Named finds it through GetComponentInChildren, and
            // Commands.IsCaption leaves it out of show's text list. Prefab buttons pass a null
            // onClick and get no listener here.
            GameObject go = Ui(name, parent, x, y, 200f, 60f);
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            Label("Text", go.transform, caption);
            if (onClick != null)
            {
                button.onClick.AddListener(onClick);
            }
            return button;
        }

        public static Sprite Sprite(string name)
        {
            // The sprite covers all of a new 64 by 64 texture, with its pivot at the centre; only
            // the name tells the sprites apart.
            Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        public static Material Paint(string name, Color color)
        {
            // Every call makes a new material, so no two objects share one, and recolouring one
            // leaves the others unchanged.
            Material material = new Material(Shader.Find("Standard"));
            material.name = name;
            material.color = color;
            return material;
        }

        public static AudioClip Clip(string name, float seconds)
        {
            // The length in samples per channel is seconds times 44100, so the 95 second theme
            // gives 4,189,500. The clips are stereo and not streamed, and the cast drops any
            // fraction of a sample.
            return AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false);
        }

        /// <summary>
        /// A trigger box is used as a detection volume (crash box, spot parts, pickups); a
        /// non-trigger box is a solid body (car body, obstacles).
        /// </summary>
        public static BoxCollider Box(GameObject go, Vector3 size, bool trigger)
        {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        /// <summary>
        /// The viewIDs passed in this document are 1 for the lobby, 2 for the race and 901 to 904
        /// for the Level 3 pickups, all distinct.
        /// </summary>
        public static PhotonView View(GameObject go, int viewID)
        {
            PhotonView view = go.AddComponent<PhotonView>();
            view.viewID = viewID;
            return view;
        }

        /// <summary>
        /// The order matters here. Gun and EndPointIndicator are built before RegisterLevels, whose
        /// levels read them. The input prefabs fill the Inputs slots in the order that InputPrefabs
        /// later hands to the game scenes.
        /// </summary>
        public static void RegisterResources()
        {
            Gun = PlayerLoop.BuildAsset(() => { return Comp<Weapon>("Gun", null).gameObject; });
            Explosion = PlayerLoop.BuildAsset(() => { return Comp<SelfDestruct>("Explosion", null).gameObject; });
            // Set on the built asset after BuildAsset returns, so clones made from Explosion start
            // with a 2 second timeout.
            Explosion.GetComponent<SelfDestruct>().timeout = 2f;
            Resources.Register("Explosion", Explosion);

            // Sport Coupe has a top speed of 25 and is 4.2 m long; Sport Roadster has 30 and 4 m;
            // Truck has 18 and is 2 m tall and 5 m long. The three calls follow CarNames index by
            // index.
            Car(CarNames[0], new Color(0.8f, 0.1f, 0.1f), 25f, new Vector3(1.8f, 1.3f, 4.2f));
            Car(CarNames[1], new Color(0.1f, 0.3f, 0.8f), 30f, new Vector3(1.8f, 1.2f, 4f));
            Car(CarNames[2], new Color(0.9f, 0.9f, 0.9f), 18f, new Vector3(2f, 2f, 5f));

            EndPointIndicator = PlayerLoop.BuildAsset(() => { return Comp<MeshRenderer>("EndPointIndicator", null).gameObject; });
            // A single yellow material on the shared prefab, which every level receives as its
            // endPointIndicator.
            EndPointIndicator.GetComponent<MeshRenderer>().material = Paint("Arrow", Color.yellow);
            RegisterLevels();

            IndicatorPrefab = PlayerLoop.BuildAsset(() => { return Ui("Indicator", null, 0f, 0f, 40f, 40f).AddComponent<Image>().gameObject; });
            // Both level-button prefabs carry the caption "0".
            LevelButton = PlayerLoop.BuildAsset(() => { return Btn("LevelButton", null, "0", 0f, 0f, null).gameObject; });
            LockedLevelButton = PlayerLoop.BuildAsset(() =>
            {
                Button button = Btn("LockedLevelButton", null, "0", 0f, 0f, null);
                // Not interactable, so Commands.Click skips it even when its caption matches. The
                // extra Lock label is a direct child of the button, so show treats it as a caption
                // and leaves it out of its text list.
                button.interactable = false;
                Label("Lock", button.transform, "locked");
                return button.gameObject;
            });
            RoomButton = PlayerLoop.BuildAsset(() => { return Btn("RoomButton", null, "room", 0f, 0f, null).gameObject; });

            // This order must match the Inputs slots and InputPrefabs: 0 is tilt, 1 and 2 are
            // arrows, 3 and 4 are wheel.
            string[] inputs = { "TiltInput", "ArrowsRightInput", "ArrowsLeftInput", "WheelRightInput", "WheelLeftInput" };
            for (int i = 0; i < inputs.Length; i++)
            {
                // Integer division pairs the entries: i 0 gives 0, i 1 and 2 give 1, i 3 and 4
                // give 2, which are the kinds InputPrefab switches on.
                int kind = (i + 1) / 2;
                // The second entry of each pair is the left-hand layout; tilt has only the
                // right-hand one.
                bool left = i == 2 || i == 4;
                string name = inputs[i];
                // The lambda captures name, kind and left, which are fresh variables on each pass.
                // Capturing i would share one variable across all iterations, because a for loop
                // has a single loop variable.
                Inputs[i] = PlayerLoop.BuildAsset(() => { return InputPrefab(name, kind, left); });
            }
        }

        // Registers a car: a box body on CarLayer, and a crash box on CrashLayer that detects obstacles.
        static void Car(string name, Color color, float maxSpeed, Vector3 size)
        {
            // Each call's closure captures its own name, color, maxSpeed and size, so the three
            // cars do not interfere with one another.
            Resources.Register("Cars/" + name, PlayerLoop.BuildAsset(() =>
            {
                GameObject car = new GameObject(name);
                car.layer = CarLayer;
                // Every car gets 1000 kg, whatever its size.
                car.AddComponent<Rigidbody>().mass = 1000f;
                // The solid body box uses the full size passed in, so collisions match the listed
                // dimensions.
                Box(car, size, false);
                EVP.VehicleController vehicle = car.AddComponent<EVP.VehicleController>();
                // maxSpeed is the only driving value set per car; the other VehicleController
                // settings keep their defaults.
                vehicle.maxSpeedForward = maxSpeed;

                CarConfig config = car.AddComponent<CarConfig>();
                config.CarName = name;
                config.CarIcon = Sprite(name + " icon");

                VehicleConfig views = car.AddComponent<VehicleConfig>();
                // The mirror views sit half the car's width to either side, 1 m up and 0.8 m
                // forward; for the 1.8 m coupe that is x -0.9 and 0.9. Yaws of 200 and 160 turn
                // each one 20 degrees outward from straight back. The back view sits at z minus
                // half the length, facing 180.
                views.leftMirrorView = Go("LeftMirrorView", car.transform, new Vector3(-size.x / 2f, 1f, 0.8f), 200f).transform;
                views.rightMirrorView = Go("RightMirrorView", car.transform, new Vector3(size.x / 2f, 1f, 0.8f), 160f).transform;
                views.backView = Go("BackView", car.transform, new Vector3(0f, 1.4f, -size.z / 2f), 180f).transform;

                RALNEDEX.VehicleVisuals visuals = car.AddComponent<RALNEDEX.VehicleVisuals>();
                visuals.lightsContainer = Go("Lights", car.transform);
                Transform lights = visuals.lightsContainer.transform;
                // Every light object is a child of the Lights container, so deactivating that
                // container takes all of them with it. Each side has a single blinker.
                visuals.frontLights = Objs(lights, "FrontLightL", "FrontLightR");
                visuals.stopLights = Objs(lights, "StopLightL", "StopLightR");
                visuals.backLights = Objs(lights, "BackLightL", "BackLightR");
                visuals.leftBlunkers = Objs(lights, "BlinkerL");
                visuals.rightBlunkers = Objs(lights, "BlinkerR");
                // Doors and Seats hang off the car root, not off the lights.
                visuals.saloonObjects = Objs(car.transform, "Doors", "Seats");

                // The crash box is a separate child so it can sit on CrashLayer while the body
                // stays on CarLayer. Register turns off collisions between CrashLayer and the spot
                // and pickup layers.
                GameObject crash = Go("CrashBox", car.transform);
                crash.layer = CrashLayer;
                // The detector lives on the car root but watches the crash box's trigger, which is
                // the same size as the body.
                CollidersDetector detector = car.AddComponent<CollidersDetector>();
                detector.centerCollider = Box(crash, size, true);

                // C# evaluates the left side first, so the PhotonView is added before NetworkCar,
                // and the view then observes that NetworkCar.
                car.AddComponent<PhotonView>().observed = car.AddComponent<NetworkCar>();
                MultiplayerSpawnController spawn = car.AddComponent<MultiplayerSpawnController>();
                // White at 40% alpha. opponentLayer is the layer that Register cuts off from all
                // 32 layers.
                spawn.opponentMaterial = Paint("Opponent", new Color(1f, 1f, 1f, 0.4f));
                spawn.opponentLayer = OpponentLayer;
                car.AddComponent<Damage>();

                WeaponManager weapons = car.AddComponent<WeaponManager>();
                // This Gun child is separate from the Host.Gun prefab; it starts with 3 rounds and
                // is the only weapon in the manager's list.
                Weapon gun = Comp<Weapon>("Gun", car.transform);
                gun.ammo = 3;
                weapons.weapons = new Weapon[] { gun };

                car.AddComponent<CarAerodynamics>();
                car.AddComponent<MeshRenderer>().material = Paint(name + " paint", color);
                car.AddComponent<CarColorChanger>();
                // Input goes to the same VehicleController that received maxSpeed above.
                car.AddComponent<CarMobileInput>().target = vehicle;
                return car;
            }));
        }

        // Levels start at the origin facing +z, with the spots ahead on the z axis, turned so that
        // their right points along +z (LevelController checks the car's forward against it).
        // Level 1: set Transmission 3 / press Gas / wait 2 / release Gas / press Brake /
        // wait 1.5 / release Brake / set Transmission 0 / wait 0.5 parks on spot 1; again, spot 2.
        public static readonly float[][] Spots =
        {
            new float[] { 18.6f, 37.2f },
            new float[] { 18.6f, 37.2f, 55.8f },
            new float[] { 18f, 36.6f }
        };

        /// <summary>
        /// The number of levels follows Spots.Length. The names run Level 1, Level 2, Level 3 and
        /// become keys under Locations/.
        /// </summary>
        static void RegisterLevels()
        {
            for (int i = 0; i < Spots.Length; i++)
            {
                // index and name are per-iteration copies for the closure, for the same reason as
                // in the input loop of RegisterResources.
                int index = i;
                string name = "Level " + (i + 1);
                Resources.Register("Locations/" + name, PlayerLoop.BuildAsset(() => { return Level(name, index); }));
            }
        }

        static GameObject Level(string name, int index)
        {
            // index must lie within Spots; Level is called only from RegisterLevels, which keeps
            // it there.
            float[] spots = Spots[index];
            GameObject root = new GameObject(name);
            LevelController level = root.AddComponent<LevelController>();
            // Every level uses the GAME scene.
            level.levelScene = OGScene.GAME;
            // The start point is the root's origin with no rotation, the point the spots and
            // obstacles are laid out from.
            level.startPoint = Go("Start", root.transform).transform;
            level.levelPreviewImage = Sprite(name + " preview");
            level.endPointIndicator = EndPointIndicator;
            // Only index 0, which is Level 1, turns the tutorial on.
            level.showTutorial = index == 0;
            level.activeEndPointColor = Color.green;
            level.inactiveEndPointColor = Color.white;
            level.unavailableEndPointColor = Color.grey;
            // updateDistance and the three end-point colours are the same for every level.
            level.updateDistance = 10f;

            // One end point per spot, in Spots order, so end point i is Spot i+1.
            level.endPoints = new Transform[spots.Length];
            for (int i = 0; i < spots.Length; i++)
            {
                level.endPoints[i] = Spot("Spot " + (i + 1), root.transform, spots[i]);
            }
            // The last spot sets the course length. Parked cars go in pairs every 8 m from z 6
            // while z stays below end plus 4. Level 1 ends at 37.2, giving z 6, 14, 22, 30 and 38,
            // five pairs. Level 2 ends at 55.8, giving seven pairs up to 54.
            float end = spots[spots.Length - 1];
            for (float z = 6f; z < end + 4f; z += 8f)
            {
                // The parked cars sit at x -6 and 6 and are 2 m wide, so their inner faces leave
                // 10 m of road between them. Only these obstacles get a CarColorChanger; the end
                // wall does not.
                Obstacle("ParkedCarL", root.transform, new Vector3(-6f, 0f, z), new Vector3(2f, 1.5f, 4.5f)).AddComponent<CarColorChanger>();
                Obstacle("ParkedCarR", root.transform, new Vector3(6f, 0f, z), new Vector3(2f, 1.5f, 4.5f)).AddComponent<CarColorChanger>();
            }
            // The wall stands 9 m past the last spot (46.2 for Level 1) and is 14 m wide, spanning
            // x -7 to 7 across the road and both parked rows.
            Obstacle("EndWall", root.transform, new Vector3(0f, 0f, end + 9f), new Vector3(14f, 2f, 1f));

            // index 2 is Level 3, the only level with pickups.
            if (index == 2)
            {
                // The slow-down bullet makes a racing car stop 1.3 m short, still on spot 1 at 18 m.
                CollectableEffectAmmo ammo = Pickup("Ammo", root.transform, 5f, 901, "Collectable").AddComponent<CollectableEffectAmmo>();
                // The ammo pickup points at the Host.Gun prefab's Weapon, so Gun must already be
                // built; RegisterResources builds it first. ammount is 2.
                ammo.weapon = Gun.GetComponent<Weapon>();
                ammo.ammount = 2;
                // The pickups sit at z 5, 8, 11 and 27 with viewIDs 901 to 904. Ammo and max speed
                // are tagged Collectable, and the two bullets are tagged Bullet. This one gets
                // multiplier 1.5 and lifetime 5.
                CollectableEffectMaxSpeed speed = Pickup("MaxSpeed", root.transform, 8f, 902, "Collectable").AddComponent<CollectableEffectMaxSpeed>();
                speed.maxSpeedMultiplier = 1.5f;
                speed.lifetime = 5f;
                GameObject slow = Pickup("SlowDownBullet", root.transform, 11f, 903, "Bullet");
                slow.AddComponent<Bullet>();
                // The slow-down bullet gets impact 1000. The spin bullet below gets 0.8 and a 0.5
                // rotation time, and sits at z 27, beyond spot 1 at 18.
                slow.AddComponent<BulletEffectSlowDown>().impact = 1000f;
                GameObject spin = Pickup("SpinBullet", root.transform, 27f, 904, "Bullet");
                spin.AddComponent<Bullet>();
                BulletEffectSpin effect = spin.AddComponent<BulletEffectSpin>();
                effect.impact = 0.8f;
                effect.rotationTime = 0.5f;
            }
            return root;
        }

        // A spot: a centre trigger the car must cover and side lines it must not touch.
        static Transform Spot(string name, Transform parent, float z)
        {
            // A yaw of -90 maps local +x onto world +z and local +z onto world -x. The lines are 5
            // long in local x and 0.2 thin in local z, so they run along the road: LineL at world
            // x -2.1, LineR at 2.1. That leaves 4.2 m between them for cars 1.8 to 2 m wide.
            GameObject spot = Go(name, parent, new Vector3(0f, 0f, z), -90f);
            GameObject center = Go("Center", spot.transform);
            GameObject left = Go("LineL", spot.transform, new Vector3(0f, 0f, 2.1f));
            GameObject right = Go("LineR", spot.transform, new Vector3(0f, 0f, -2.1f));
            CollidersDetector detector = spot.AddComponent<CollidersDetector>();
            // The centre is a 1 m cube at the spot's origin, and the two lines form the colliders
            // list. All are triggers, so cars pass through them.
            detector.centerCollider = Box(center, new Vector3(1f, 1f, 1f), true);
            detector.colliders = new Collider[] { Box(left, new Vector3(5f, 1f, 0.2f), true), Box(right, new Vector3(5f, 1f, 0.2f), true) };
            // All four go on SpotLayer, which crash boxes ignore under Register's settings. The
            // Marking child is added after this loop and stays on layer 0.
            foreach (GameObject go in new GameObject[] { spot, center, left, right })
            {
                go.layer = SpotLayer;
            }
            GameObject marking = Go("Marking", spot.transform);
            marking.AddComponent<MeshRenderer>().material = Paint("Marking", Color.white);
            // BasicColorChanger receives the marking object, which carries the white material.
            spot.AddComponent<BasicColorChanger>().target = marking;
            return spot.transform;
        }

        static GameObject Obstacle(string name, Transform parent, Vector3 position, Vector3 size)
        {
            // Tagged World and left on the default layer, with a solid box and its own grey
            // material. It is returned so callers can add components.
            GameObject go = Go(name, parent, position);
            go.tag = "World";
            Box(go, size, false);
            go.AddComponent<MeshRenderer>().material = Paint(name, Color.grey);
            return go;
        }

        static GameObject Pickup(string name, Transform parent, float z, int viewID, string tag)
        {
            // Raised 0.5 m so the 1 m trigger cube spans ground level to 1 m, centred on the road
            // at x 0.
            GameObject go = Go(name, parent, new Vector3(0f, 0.5f, z));
            go.tag = tag;
            // PickupLayer is ignored by crash boxes. The PhotonView with the given viewID is added
            // last.
            go.layer = PickupLayer;
            Box(go, new Vector3(1f, 1f, 1f), true);
            View(go, viewID);
            return go;
        }

        // kind 0: tilt, 1: arrows, 2: wheel; the steering on the chosen side, the pedals opposite.
        static GameObject InputPrefab(string name, int kind, bool left)
        {
            // A full-screen root holding one VehicleMobileInput, which the pedals feed.
            GameObject root = Ui(name, null, 0f, 0f, 1920f, 1080f);
            VehicleMobileInput input = root.AddComponent<VehicleMobileInput>();
            // Left layout: steering at x 250, Brake at 1550 and Gas at 1750. Right layout:
            // steering at 1670, Brake at 170 and Gas at 370. Tilt always gets the right layout.
            float steerX = left ? 250f : 1670f;
            float pedalX = left ? 1550f : 170f;
            // Brake and Gas write BrakeInput and ThrottleInput on the VehicleMobileInput through
            // PointerSetter's reflection, so those property names must exist there.
            Pedal("Brake", root.transform, pedalX, 150f, input, "BrakeInput");
            Pedal("Gas", root.transform, pedalX + 200f, 150f, input, "ThrottleInput");
            if (kind == 1)
            {
                // A 300 by 150 strip on the steering side. Its arrows sit 80 either side of the
                // centre and write ArrowsInput's LeftSteering and RightSteering, not the root
                // input's properties.
                ArrowsInput arrows = Ui("Arrows", root.transform, steerX, 150f, 300f, 150f).AddComponent<ArrowsInput>();
                arrows.steeringSpeed = 0.25f;
                Pedal("LeftArrow", arrows.transform, -80f, 0f, arrows, "LeftSteering");
                Pedal("RightArrow", arrows.transform, 80f, 0f, arrows, "RightSteering");
                // The root input reaches the arrows through its arrowsInput member.
                input.arrowsInput.arrowsInput = arrows;
            }
            else if (kind == 2)
            {
                // The wheel is 300 square at y 250, 100 higher than the pedals.
                GameObject wheel = Ui("SteeringWheel", root.transform, steerX, 250f, 300f, 300f);
                wheel.AddComponent<Image>();
                SteeringWheel steering = wheel.AddComponent<SteeringWheel>();
                input.wheelInput.wheel = steering;
                // An 800-wide line at the top centre, linked to the same SteeringWheel; only the
                // wheel prefabs have it.
                DebugInfo debug = Ui("DebugInfo", root.transform, 960f, 1040f, 800f, 40f).AddComponent<DebugInfo>();
                debug.debugText = Label("DebugText", debug.transform, "");
                debug.steeringWheelController = steering;
            }
            else
            {
                // Tilt adds no steering objects; only these two numbers are set.
                input.accelerometerInput.accelerationFactor = 1f;
                input.accelerometerInput.maxCameraRotation = 30f;
            }
            return root;
        }

        /// <summary>
        /// Each pedal is a 150 square Image with a PointerSetter. Nothing is returned, because the
        /// setter holds the link to target.
        /// </summary>
        static void Pedal(string name, Transform parent, float x, float y, Component target, string property)
        {
            GameObject go = Ui(name, parent, x, y, 150f, 150f);
            go.AddComponent<Image>();
            PointerSetter setter = go.AddComponent<PointerSetter>();
            setter.target = target;
            setter.property = property;
        }
    }
}
