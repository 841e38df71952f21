#!/usr/bin/env python3
"""Stand-in for one networked XP processor (or another device of the catalogue) and its IO modules.

It stands in for the real device, which cannot be had here. Started by stubs/xpdev-start.sh inside
the stand-in network namespace, it binds its own address 198.18.1.N and does what the program
expects of a device (wire format: the README's "Stand-in devices" section and the code it
answers, EthInfo_Collector, PraxisUDP and TftpClient):

- UDP 502: answers the status request (LIFECHECK, TYPE, TYPE_AND_CRC, APP_CRC, FILE_CRC,
  BSP_DETECTED_TYPE) to the source address and port of the request, and goes to its loader or
  application on the reset message 0xC3.
- UDP 69, TFTP: serves any file of its folder (RRQ, octet, blksize; DATA block 1 is sent directly,
  no OACK) and stores any file written to it (WRQ, OACK or ACK 0); ERROR 1 for a file it lacks.

The device keeps its files in its own folder and works from them: its loader and application are
the newest files there whose ID block (0x58) names CPL-BL-ETH and CPL-FW; their versions (offset
152) and stored CRCs (offset 200) make the TYPE and FILE_CRC replies. IO module n runs
io<n>_cl.bin / io<n>_fw.bin. An empty folder first gets a loader and an application (and the IO
modules' files) built for its type from the catalogue. Number, type and IO modules come from the
command line or from the folder's .device.cfg (the command line wins and is saved there).

With --alias (a stand-alone panel) the device, while in its loader, holds 198.18.1.249 in place of
its own address (on the namespace's xpdev1) and answers ping, UDP 502 and TFTP only there.
"""
import argparse
import json
import os
import signal
import socket
import struct
import subprocess
import sys
import threading
import time
import xml.etree.ElementTree as ET

HERE = os.path.dirname(os.path.abspath(__file__))

# PAT_MSG_TYPE (src/ZalleLor_Global_DotNet/PAT_MSG_TYPE.cs) and the reset message (PraxisUDP.cs).
MT_TYPE, MT_TYPE_AND_CRC, MT_RESET, MT_APP_CRC, MT_FILE_CRC, MT_BSP, MT_LIFECHECK = 0xC0, 0xC1, 0xC3, 0xC4, 0xC5, 0xC6, 0xCE

# BoardType (src/Device/BoardType.cs).
BOARD_TYPES = {"STD": 1, "SAB": 2, "PMS": 3, "AFAS": 4, "BMS": 5, "HPI": 6, "HPI-DSP": 7}
BOARD_NONE = 255

# FILE_CRC order (UserControlDevFileCRC.cs) and the ID block binary types that fill each slot.
CRC_SLOTS = ["BIOS", "LOADER", "APP", "SETUP", "P1131R", "RETAIN", "FACTORY", "P1131G", "LP", "AFAS"]
SLOT_OF_TYPE = {"CPL-BL-ETH": "LOADER", "CPL-BL-USB": "LOADER", "CPL-FW": "APP", "CPL-SETUP": "SETUP",
                "CPL-RT-1131": "P1131R", "CPL-RETAIN": "RETAIN", "CPL-FACTORY": "FACTORY",
                "CPL-GPH-1131": "P1131G", "CPL-LP": "LP", "CPL-CFG-AFAS-IO": "AFAS"}
SLOT_OF_NAME = {"bios.bin": "BIOS", "retain.bin": "RETAIN", "factory.bin": "FACTORY"}

# BSP_DETECTED_TYPE defaults by EthID_HW: processor code, board code (UserControlGeneralDevInfo).
BSP_OF_HW = {129: (3, 1), 132: (4, 4), 136: (5, 8)}

CONFIG_FILE = ".device.cfg"

# The address a stand-alone panel answers at while in its loader (ParallelDeviceInstaller).
ALIAS_ADDRESS = "198.18.1.249"


def crc16(data):
    """CRC-16/MODBUS as PAT_CRC computes it."""
    crc = 0xFFFF
    for b in data:
        crc ^= b
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return crc


def version_bytes(text):
    return bytes(int(p) for p in text.split("."))


def build_image(bin_type, product, version, hw_word, body_size=1024):
    """A firmware file as FirmwareChecker reads it: ID block in the first 256 bytes, body after."""
    head = bytearray(256)
    head[0x58:0x58 + len(bin_type)] = bin_type.encode()
    head[0x68:0x68 + len(product)] = product.encode()
    readable = "v" + ".".join(str(b) for b in version)
    head[136:136 + len(readable)] = readable.encode()
    head[152:156] = version
    head[0x9C:0xA0] = struct.pack("<I", hw_word)
    seed = (bin_type + product + readable).encode()
    body = bytes(seed[i % len(seed)] ^ (i & 0xFF) for i in range(body_size))
    head[200:202] = struct.pack("<H", crc16(body))
    return bytes(head) + body


def read_catalogue(path, name):
    for dev in ET.parse(path).getroot().iter("device"):
        fields = {child.tag: (child.text or "").strip() for child in dev}
        if name.lower() in (fields.get("idBlockProduct", "").lower(), fields.get("deviceType", "").lower()):
            files = dev.find("files")
            fields["loader_file"] = (files.findtext("loader_file") or "").strip() if files is not None else ""
            fields["application_file"] = (files.findtext("application_file") or "").strip() if files is not None else ""
            return fields
    raise SystemExit("device type %s is not in the catalogue %s" % (name, path))


class Device:
    def __init__(self, cfg):
        self.cfg = cfg
        self.folder = cfg["folder"]
        self.number = cfg["number"]
        self.address = cfg["address"]
        entry = read_catalogue(cfg["catalogue"], cfg["type"])
        self.product = entry["idBlockProduct"]
        self.eth_hw = int(entry["ethIDHW"])
        self.eth_sw = int(entry["ethIDSW"])
        self.modules = [BOARD_TYPES[m.upper()] if m.upper() in BOARD_TYPES else int(m) for m in cfg["io"]]
        self.bsp = tuple(cfg["bsp"]) if cfg.get("bsp") else BSP_OF_HW.get(self.eth_hw, (0, 0)) + (ord("B"),)
        self.started = time.time()
        self.seed_files(entry)
        self.in_loader = cfg["loader"] or self.newest("APP") is None
        self.lock = threading.Lock()

    # ---- the folder -------------------------------------------------------------------------
    def path(self, name):
        return os.path.join(self.folder, name)

    def seed_files(self, entry):
        """A new device comes with a loader and an application (and its IO modules' files)."""
        hw_word = 1 << (self.eth_hw - 128)
        if self.newest("LOADER") is None:
            name = entry["loader_file"] or "loader.bin"
            self.write_file(name, build_image("CPL-BL-ETH", self.product, version_bytes(self.cfg["loader_version"]), hw_word))
        if self.newest("APP") is None:
            name = entry["application_file"] or "application.bin"
            self.write_file(name, build_image("CPL-FW", self.product, version_bytes(self.cfg["app_version"]), hw_word))
        for n in range(1, len(self.modules) + 1):
            if not os.path.exists(self.path("io%d_cl.bin" % n)):
                self.write_file("io%d_cl.bin" % n, build_image("IOB-BL-CAN", "IOB", version_bytes(self.cfg["loader_version"]), hw_word, 512))
            if not os.path.exists(self.path("io%d_fw.bin" % n)):
                self.write_file("io%d_fw.bin" % n, build_image("IOB-FW", "IOB", version_bytes(self.cfg["app_version"]), hw_word, 512))

    def write_file(self, name, data):
        part = self.path("." + name + ".part")
        with open(part, "wb") as f:
            f.write(data)
        os.replace(part, self.path(name))

    def files(self):
        return sorted(n for n in os.listdir(self.folder) if not n.startswith(".") and os.path.isfile(self.path(n)))

    def slot_of(self, name):
        """The FILE_CRC slot a file fills: by its ID block binary type, else by its name."""
        with open(self.path(name), "rb") as f:
            head = f.read(256)
        bin_type = head[0x58:0x68].split(b"\0")[0].decode("ascii", "replace")
        return SLOT_OF_TYPE.get(bin_type) or SLOT_OF_NAME.get(name.lower())

    def newest(self, slot):
        found = [n for n in self.files() if self.slot_of(n) == slot]
        return max(found, key=lambda n: (os.path.getmtime(self.path(n)), n)) if found else None

    def file_version(self, name):
        """Version bytes at 152 (high byte first), zero when the device lacks the file."""
        if name is None or not os.path.exists(self.path(name)):
            return bytes(4)
        with open(self.path(name), "rb") as f:
            head = f.read(256)
        return head[152:156] if len(head) >= 156 else bytes(4)

    def file_crc(self, slot):
        name = self.newest(slot)
        if name is None:
            return 0xFFFF
        with open(self.path(name), "rb") as f:
            data = f.read()
        if slot == "BIOS":
            return crc16(data)
        return struct.unpack_from("<H", data, 200)[0] if len(data) >= 202 else crc16(data)

    # ---- status replies ---------------------------------------------------------------------
    def type_data(self, long_layout):
        loader_ver = self.file_version(self.newest("LOADER"))
        app_ver = self.file_version(self.newest("APP"))
        if long_layout:
            data = bytes([self.eth_hw, self.eth_sw, 1 if self.in_loader else 0, 0, 0, 0]) + loader_ver + app_ver
        else:
            data = bytes([0, 0, self.eth_hw, self.eth_sw, 1 if self.in_loader else 0, 0]) + loader_ver + app_ver
        for i in range(8):
            if i < len(self.modules):
                cl_ver = self.file_version("io%d_cl.bin" % (i + 1))
                fw_ver = self.file_version("io%d_fw.bin" % (i + 1))
                mod_loader = 0 if os.path.exists(self.path("io%d_fw.bin" % (i + 1))) else 1
                if long_layout:
                    data += bytes([self.modules[i], 0, 0x02 | mod_loader, ord("A")]) + struct.pack("<H", 2129) + cl_ver + fw_ver
                else:
                    data += bytes([self.modules[i], 0, mod_loader, 1]) + cl_ver + fw_ver
            else:
                data += bytes([BOARD_NONE]) + bytes(13 if long_layout else 11)
        return data

    def file_crcs(self):
        return b"".join(struct.pack("<H", self.file_crc(slot)) for slot in CRC_SLOTS)

    def answer(self, msg_type, data):
        if msg_type == MT_LIFECHECK:
            return struct.pack("<I", int(time.time() - self.started))
        if msg_type == MT_TYPE:
            return self.type_data(len(data) > 0 and data[0] >= 3)
        if msg_type == MT_TYPE_AND_CRC:
            return self.file_crcs() + b"\0" + self.type_data(False)
        if msg_type == MT_APP_CRC:
            return struct.pack("<H", self.file_crc("APP"))
        if msg_type == MT_FILE_CRC:
            return self.file_crcs()
        if msg_type == MT_BSP:
            return bytes(self.bsp)
        return None

    def handle_status(self, packet):
        """One datagram: MBAP header, then messages [u16 LE length][u16 LE type][data]."""
        if len(packet) < 7 or packet[2:4] != b"\xff\xff":
            return None
        messages = []
        i = 7
        while i + 4 <= len(packet):
            length, msg_type = struct.unpack_from("<HH", packet, i)
            if length < 4 or i + length > len(packet):
                break
            messages.append((msg_type, packet[i + 4:i + length]))
            i += length
        reply = b""
        with self.lock:
            for msg_type, data in messages:
                if msg_type == MT_RESET and len(data) >= 3:
                    self.reset(data[2])
                    continue
                answer = self.answer(msg_type, data)
                if answer is not None:
                    reply += struct.pack("<HH", len(answer) + 4, msg_type) + answer
        if not reply:
            return None
        return packet[0:2] + b"\xff\xff" + struct.pack(">H", len(reply) + 1) + packet[6:7] + reply

    def reset(self, kind):
        # 0x01 full reset into the loader, 0x02 into the application (if it holds one).
        if kind == 0x01:
            self.in_loader = True
        elif kind == 0x02:
            self.in_loader = self.newest("APP") is None
        self.place()
        print("device %d reset 0x%02x: now in %s" % (self.number, kind, "loader" if self.in_loader else "application"), flush=True)

    def place(self):
        """With --alias: the loader holds only the alias address, the application only its own."""
        if self.cfg["alias"]:
            held, dropped = (ALIAS_ADDRESS, self.address) if self.in_loader else (self.address, ALIAS_ADDRESS)
            subprocess.run(["ip", "addr", "replace", held + "/24", "dev", "xpdev1"])
            subprocess.run(["ip", "addr", "del", dropped + "/24", "dev", "xpdev1"], stderr=subprocess.DEVNULL)

    def serve_status(self, sock):
        while True:
            packet, source = sock.recvfrom(2048)
            if self.cfg["mute"]:
                continue
            try:
                reply = self.handle_status(packet)
            except Exception as e:
                print("status request failed: %r" % e, flush=True)
                continue
            if reply:
                sock.sendto(reply, source)

    # ---- TFTP -------------------------------------------------------------------------------
    def serve_tftp(self, sock):
        while True:
            packet, source = sock.recvfrom(2048)
            threading.Thread(target=self.tftp_session, args=(packet, source, sock.getsockname()[0]), daemon=True).start()

    def tftp_session(self, packet, client, address):
        sock = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
        sock.bind((address, 0))
        sock.settimeout(1.0)
        try:
            opcode = struct.unpack_from(">H", packet)[0]
            fields = packet[2:].split(b"\0")
            name = fields[0].decode("ascii", "replace").replace("\\", "/").split("/")[-1]
            options = {fields[i].decode().lower(): fields[i + 1].decode() for i in range(2, len(fields) - 1, 2) if fields[i]}
            blksize = int(options.get("blksize", "512"))
            if opcode == 1:
                self.tftp_read(sock, client, name, blksize)
            elif opcode == 2:
                self.tftp_write(sock, client, name, blksize, options)
        except Exception as e:
            print("tftp session failed: %r" % e, flush=True)
        finally:
            sock.close()

    def send_error(self, sock, client, code, text):
        sock.sendto(struct.pack(">HH", 5, code) + text.encode() + b"\0", client)

    def exchange(self, sock, client, packet, expect_ack):
        """Sends packet until the client answers with ACK expect_ack (or, writing, DATA)."""
        for _ in range(5):
            sock.sendto(packet, client)
            try:
                while True:
                    answer, source = sock.recvfrom(65536)
                    if source != client:
                        continue
                    if expect_ack is None:
                        return answer
                    if answer[0:2] == b"\0\x04" and struct.unpack_from(">H", answer, 2)[0] == expect_ack:
                        return answer
                    if answer[0:2] == b"\0\x05":
                        return None
            except socket.timeout:
                continue
        return None

    def tftp_read(self, sock, client, name, blksize):
        if name.startswith(".") or not os.path.isfile(self.path(name)):
            print("tftp read %s: not found" % name, flush=True)
            self.send_error(sock, client, 1, "File not found")
            return
        with open(self.path(name), "rb") as f:
            data = f.read()
        block = 1
        while True:
            chunk = data[(block - 1) * blksize:block * blksize]
            if self.exchange(sock, client, struct.pack(">HH", 3, block & 0xFFFF) + chunk, block & 0xFFFF) is None:
                print("tftp read %s: no ACK %d" % (name, block), flush=True)
                return
            if len(chunk) < blksize:
                break
            block += 1
        print("tftp read %s: %d bytes" % (name, len(data)), flush=True)

    def tftp_write(self, sock, client, name, blksize, options):
        if not name or name.startswith("."):
            self.send_error(sock, client, 2, "Access violation")
            return
        if options:
            first = b"\0\x06" + b"".join(k.encode() + b"\0" + v.encode() + b"\0" for k, v in options.items())
        else:
            first = b"\0\x04\0\0"
        received = bytearray()
        answer = first
        block = 1
        while True:
            packet = self.exchange(sock, client, answer, None)
            while packet is not None and not (packet[0:2] == b"\0\x03" and struct.unpack_from(">H", packet, 2)[0] == block):
                if packet[0:2] == b"\0\x05":
                    return
                packet = self.exchange(sock, client, answer, None)
            if packet is None:
                print("tftp write %s: no DATA %d" % (name, block), flush=True)
                return
            chunk = packet[4:]
            received += chunk
            answer = struct.pack(">HH", 4, block & 0xFFFF)
            if len(chunk) < blksize:
                break
            block += 1
        with self.lock:
            self.write_file(name, bytes(received))
        sock.sendto(answer, client)
        print("tftp write %s: %d bytes" % (name, len(received)), flush=True)

    # ---- running ----------------------------------------------------------------------------
    def run(self):
        for address in [self.address] + ([ALIAS_ADDRESS] if self.cfg["alias"] else []):
            for port, serve in ((502, self.serve_status), (69, self.serve_tftp)):
                sock = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
                # IP_FREEBIND: the address the device does not hold now is bound all the same.
                sock.setsockopt(socket.SOL_IP, 15, 1)
                sock.bind((address, port))
                threading.Thread(target=serve, args=(sock,), daemon=True).start()
        self.place()
        print("device %d (%s, IO modules %s) ready at %s, folder %s, %s" % (
            self.number, self.product, ",".join(self.cfg["io"]) or "none", self.address, self.folder,
            "in loader" if self.in_loader else "in application"), flush=True)
        signal.pause()


def main():
    parser = argparse.ArgumentParser(description="Stand-in XP device (see the module text).")
    parser.add_argument("--number", type=int, required=True, help="device number N; address 198.18.1.N")
    parser.add_argument("--folder", help="the device's folder (default /tmp/xpdev/N)")
    parser.add_argument("--type", help="catalogue idBlockProduct or deviceType, e.g. XP, TFT (default XP)")
    parser.add_argument("--io", help="IO modules by board type, e.g. STD,SAB ('' for none)")
    parser.add_argument("--address", help="address to bind (default 198.18.1.N)")
    parser.add_argument("--catalogue", default=os.path.join(HERE, "..", "src", "DeviceConfiguration.xml"))
    parser.add_argument("--loader-version", help="version of a new device's loader (default 1.0.0.3)")
    parser.add_argument("--app-version", help="version of a new device's application (default 2.1.0.7)")
    parser.add_argument("--bsp", help="processor code,board code,revision letter, e.g. 3,1,B")
    parser.add_argument("--loader", action="store_true", help="start in the loader")
    parser.add_argument("--mute", action="store_true", help="answer no status request (a hung device)")
    parser.add_argument("--alias", action="store_true", help="a stand-alone panel: in its loader only at " + ALIAS_ADDRESS)
    args = parser.parse_args()

    folder = args.folder or "/tmp/xpdev/%d" % args.number
    os.makedirs(folder, exist_ok=True)
    cfg = {"type": "XP", "io": [], "loader_version": "1.0.0.3", "app_version": "2.1.0.7", "bsp": None}
    cfg_path = os.path.join(folder, CONFIG_FILE)
    if os.path.exists(cfg_path):
        with open(cfg_path) as f:
            cfg.update(json.load(f))
    for key in ("type", "loader_version", "app_version"):
        if getattr(args, key) is not None:
            cfg[key] = getattr(args, key)
    if args.io is not None:
        cfg["io"] = [m for m in args.io.split(",") if m]
    if args.bsp is not None:
        parts = args.bsp.split(",")
        cfg["bsp"] = [int(parts[0]), int(parts[1]), ord(parts[2][0])]
    cfg["number"] = args.number
    with open(cfg_path, "w") as f:
        json.dump(cfg, f, indent=1)
    cfg.update(folder=folder, address=args.address or "198.18.1.%d" % args.number,
               catalogue=args.catalogue, loader=args.loader, mute=args.mute, alias=args.alias)

    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    Device(cfg).run()


if __name__ == "__main__":
    main()
