# Builds the resource archives (zip, as JarInflater reads them) under 001_form/Resources/:
#   records/N.bytes  resource record N of RecordStore store 1
#   NAME.bytes       a named archive (JarInflater("NAME"), Storage.Read(3, false, "NAME"))
# Every archive is made here from the lists below, with fixed dates and order, so a rerun gives
# the same bytes: python3 001_form/ResourcesSrc/make_resources.py
# The art is a placeholder: one blank 16x16 PNG and one blank sprite sheet, listed once a slot.
# A name list (img.inf of records 4 and the image archives, airplane.inf / creature.inf of record 5)
# has one line a slot: "-" is no file, an empty line the slot's default name (AppData.LoadFileList).
import os, struct, zipfile, zlib

RES = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "Resources")


def blank_png(w=16, h=16):
    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data) & 0xffffffff)
    raw = b"".join(b"\x00" + b"\x00\x00\x00\x00" * w for _ in range(h))
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", w, h, 8, 6, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(raw, 9)) + chunk(b"IEND", b""))


PNG = blank_png()
# one frame: a 16x16 sprite of image 0 on layer 0; layers 1-3 empty
SEB = b"layers 4\n0,0,0,16,16\n"
LOTTERY_SEB = b"layers 5\n" + b"|".join([b"0,0,0,16,16"] * 5) + b"\n"


def listing(name, count):
    return ("\n".join([name] * count) + "\n").encode("utf-8")


def images_and_sebs(img_count, seb_count, img_infos=("img.inf",), seb_infos=("seb.inf",)):
    files = {"blank.png": PNG, "blank.seb": SEB}
    for info in img_infos:
        files[info] = listing("blank.png", img_count)
    for info in seb_infos:
        files[info] = listing("blank.seb", seb_count)
    return files


def guest_bar_sheets():
    """resGame_: sheet 99 is the menu's guest bar (SubForm type 2): it is as wide as the five guests
    (AppData.GUESTCHARAS, 24 pixels each, and 7 of margin) and as high as a guest, so each guest
    met gets a place to tap."""
    files = images_and_sebs(256, 256)
    files["guestbar.seb"] = b"layers 4\n0,0,0,127,32\n"
    files["seb.inf"] = ("\n".join(["blank.seb"] * 99 + ["guestbar.seb"] + ["blank.seb"] * 156) + "\n").encode("utf-8")
    return files


def slots(first, count, line):
    """A name list: slots below first empty ("-"), then count slots of line."""
    return ("\n".join(["-"] * first + [line] * count) + "\n").encode("utf-8")


# numbered slots from 100 on: airplanes, creatures (AirplaneData/CreatureData.GetShapeIndex)
MODELS = 28
# a shape with its three patterns (flight, land, other), each a 16x16 render rect and no points
SHAPE = bytes([3]) + b"".join(bytes([t]) + struct.pack(">hhhhhhh", 0, 0, 16, 16, 0, 0, 0) + bytes([0, 0])
                              for t in range(3)) + bytes([0])


def airplane_sheets():
    """resAirplane_: images below 100 (pilot, tires, propellers), sheet 100+N drawing image 100+N."""
    files = images_and_sebs(100, 0)
    names = ["blank.seb"] * 100
    for n in range(100, 100 + MODELS):
        files["plane%d.seb" % n] = ("layers 4\n%d,0,0,16,16\n" % n).encode("utf-8")
        names.append("plane%d.seb" % n)
    files["seb.inf"] = ("\n".join(names) + "\n").encode("utf-8")
    return files


def sounds(bgm, se):
    """resSound_: the music (looping) then the sound effects (once), as snd.inf lists them."""
    lines = ["bgm.snd,-1"] * bgm + ["se.snd"] * se
    return {"bgm.snd": b"", "se.snd": b"", "snd.inf": ("\n".join(lines) + "\n").encode("utf-8")}


ARCHIVES = {
    # 0: the text tables read by Main.OnCreate (Language); empty: every text shows as written
    "records/0.bytes": {"text.txt": b"", "softkey.txt": b""},
    # 1: the common images and sprite sheets (resCom_)
    "records/1.bytes": images_and_sebs(256, 256),
    # 2: the residents (resResident_)
    "records/2.bytes": images_and_sebs(64, 64),
    # 3: event pictures, imgN.inf / sebN.inf for event N (SubForm resEvents_)
    "records/3.bytes": images_and_sebs(16, 16, ["img%d.inf" % i for i in range(7)], ["seb%d.inf" % i for i in range(7)]),
    # 4: stage images, by the names in stageImageFiles_ (its img.inf)
    "records/4.bytes": {"blank.png": PNG, "img.inf": listing("blank.png", 64)},
    # 5: shape data (NAME.bin), by the names in airplaneShapeFiles_ / creatureShapeFiles_
    "records/5.bytes": {"shape.bin": SHAPE, "airplane.inf": slots(100, MODELS, "shape"),
                        "creature.inf": slots(100, MODELS, "shape")},
    # 23: lobby (resLobby_); 24: lottery (resLottery_); both also open img2.inf
    "records/23.bytes": images_and_sebs(32, 32, ("img.inf", "img2.inf")),
    # (a lottery sheet has five sprites a frame: the container's floor, walls and doors)
    "records/24.bytes": {**images_and_sebs(32, 32, ("img.inf", "img2.inf")), "blank.seb": LOTTERY_SEB},
    # airplane and creature images, by the names in airplaneImageFiles_ / creatureImageFiles_
    # (img.inf: one line an image number, an airplane's 16 colours split by tabs)
    "airplane.bytes": {"blank.png": PNG, "img.inf": slots(100, MODELS, "\t".join(["blank.png"] * 16))},
    "creature.bytes": {"blank.png": PNG, "img.inf": slots(100, MODELS, "blank.png")},
    # the surfaces' images (SurfaceManager: GameView, GamePad)
    "system.dat.bytes": {"buttoneffect.png": PNG, "notes.png": PNG, "gamepad.png": PNG},
    # the framework's own library (R.Library.Kairolib: splash, dialog windows, connecting animation)
    "kairolib.bytes": images_and_sebs(20, 20),
    # the screens' images and sprite sheets, loaded at boot (AppData.LoadResources)
    "game.bytes": guest_bar_sheets(),
    **{"%s.bytes" % name: images_and_sebs(256, 256) for name in (
        "field", "hangar", "effect", "battle", "pub", "stage", "body", "runway", "deco", "mapchip",
        "result", "bullet", "parts", "connect", "head", "cap")},
    # airplanes (resAirplane_) and creatures (resCreature_), sheets 100+N (GetShapeIndex)
    "airplane_seb.bytes": airplane_sheets(),
    "creature_seb.bytes": images_and_sebs(100, 100 + MODELS),
    # the sounds (resSound_): AppData.BGM's 12 musics (looping), then the effects
    "sound.bytes": sounds(12, 52),
    # friend and billing screens (FriendForm, TapjoyForm)
    "friend.dat.bytes": images_and_sebs(16, 16),
    "billing.dat.bytes": images_and_sebs(16, 16),
}


def write_zip(path, files):
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with zipfile.ZipFile(path, "w") as z:
        for name in sorted(files):
            info = zipfile.ZipInfo(name, date_time=(1980, 1, 1, 0, 0, 0))
            info.compress_type = zipfile.ZIP_DEFLATED
            info.external_attr = 0o644 << 16
            z.writestr(info, files[name])


for rel, files in ARCHIVES.items():
    write_zip(os.path.join(RES, rel), files)
    print(rel, len(files), "files")
