#!/usr/bin/env python3
"""Stand-in for the E-ZEUS telescope controller (the device itself is not here).

Opens a pseudo-terminal, links its slave end to the path given on the command line, and
answers EZEUSCtrl's serial protocol from its own mount state: the RA count advances at the
tracking rate while the drive runs, slews move the counts at guide, 32x or 400x sidereal, and
the round, preannounce, slowdown and backlash values are kept as they are set.

    python3 stubs/ezeus_standin.py /tmp/ezeus [--version N]
"""
import argparse
import os
import signal
import sys
import time
import tty

SIDEREAL_DAY = 86164.0905          # seconds
GUIDE = {"RA": 0.6, "DC": 0.8}     # guide speed as a fraction of sidereal, as the driver's defaults


class Axis:
    def __init__(self):
        self.pos = 0.0          # count, float so that no fraction is lost between updates
        self.rate = 0.0         # slew speed in counts per second, signed
        self.left = None        # counts still to cover for a counted slew, None for a free slew

    @property
    def slewing(self):
        return self.rate != 0.0


class Mount:
    def __init__(self, version):
        self.version = version
        self.round = [1296000, 1296000]
        self.track = None       # pulses per sidereal day from RD&, None until set
        self.pre = [48, 48]
        self.slow = [16, 16]
        self.backlash = [0, 0]
        self.drive = True
        self.axes = {"RA": Axis(), "DC": Axis()}
        self.last = time.monotonic()

    def sidereal(self, name):
        return self.round[0 if name == "RA" else 1] / SIDEREAL_DAY

    def update(self):
        now = time.monotonic()
        dt, self.last = now - self.last, now
        ra = self.axes["RA"]
        if self.drive:
            ra.pos += (self.track if self.track is not None else self.round[0]) / SIDEREAL_DAY * dt
        for axis in self.axes.values():
            if not axis.slewing:
                continue
            direction = 1 if axis.rate > 0 else -1
            step = abs(axis.rate) * dt
            if axis.left is not None:
                step = min(step, axis.left)
                axis.left -= step
                if axis.left <= 0:
                    axis.rate, axis.left = 0.0, None
            axis.pos += direction * step
        for i, name in enumerate(("RA", "DC")):
            self.axes[name].pos %= self.round[i]

    def count(self, name):
        # the small margin keeps float sums such as 11.9999999 on their whole step
        return int(self.axes[name].pos + 1e-6) % self.round[0 if name == "RA" else 1]

    def command(self, cmd):
        self.update()
        head = cmd[:2]
        if head == "GP" and len(cmd) == 2:
            return "GP#%08X#%08X" % (self.count("RA"), self.count("DC"))
        if head == "DV" and len(cmd) in (6, 15) and cmd[2:4] in self.axes and cmd[4] in "FR":
            return self.drive_axis(cmd)
        if cmd in ("SP0", "SP1"):
            for axis in self.axes.values():
                axis.rate, axis.left = 0.0, None
            self.drive = cmd == "SP1"
            return "#"
        if cmd == "ST":
            return "ST%sF1%sF0" % tuple("P" if self.axes[n].slewing else "I" for n in ("RA", "DC"))
        if cmd == "VR":
            return "E-ZEUS2 Ver%X.0" % self.version
        if cmd.startswith("RD&") and len(cmd) == 11 and cmd[3:].isdigit():
            self.track = int(cmd[3:])
            return "?"
        if head in ("RD", "BL"):
            values = self.round if head == "RD" else self.backlash
            if len(cmd) == 2:
                flag = "" if head == "RD" else ("A" if any(self.backlash) else "N")
                return "%s%s#%08X#%08X" % (head, flag, values[0], values[1])
            pair = hex_pair(cmd[3:11], cmd[12:20]) if len(cmd) == 20 and cmd[2] == "#" and cmd[11] == "#" else None
            # a round of zero steps is no round: refused
            if pair is not None and (head == "BL" or 0 not in pair):
                values[:] = pair
                return "#"
        if head in ("PA", "SL"):
            values = self.pre if head == "PA" else self.slow
            if len(cmd) == 2:
                return "%s#%02X#%02X" % (head, values[0], values[1])
            pair = hex_pair(cmd[3:5], cmd[6:8]) if len(cmd) == 8 and cmd[2] == "#" and cmd[5] == "#" else None
            if pair is not None:
                values[:] = pair
                return "#"
        return "!"

    def drive_axis(self, cmd):
        name, forward, mode = cmd[2:4], cmd[4] == "F", cmd[5]
        axis = self.axes[name]
        left = None
        if len(cmd) == 15:
            count = hex_pair(cmd[7:15], "0") if cmd[6] == "#" else None
            if count is None:
                return "!"
            left = count[0]
        if mode in "01":
            axis.rate, axis.left = 0.0, None
            if mode == "0" and name == "RA":
                self.drive = False
            return "#"
        speeds = {"2": GUIDE[name], "3": 32.0, "4": 400.0}
        if mode not in speeds:
            return "!"
        # a counted slew of zero steps stops the axis
        axis.rate = 0.0 if left == 0 else speeds[mode] * self.sidereal(name) * (1 if forward else -1)
        axis.left = left if left else None
        return "#"


def hex_pair(a, b):
    try:
        return [int(a, 16), int(b, 16)]
    except ValueError:
        return None


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("link", help="path of the link to the pseudo-terminal's slave end")
    parser.add_argument("--version", type=int, default=1, help="firmware version that VR reports (0..15)")
    args = parser.parse_args()

    master, slave = os.openpty()
    tty.setraw(slave)
    if os.path.lexists(args.link):
        os.unlink(args.link)
    os.symlink(os.ttyname(slave), args.link)

    def stop(signum, frame):
        os.unlink(args.link)
        sys.exit(0)
    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)
    print("E-ZEUS stand-in on %s (%s)" % (args.link, os.ttyname(slave)), flush=True)

    mount = Mount(args.version)
    buf = b""
    while True:
        buf += os.read(master, 256)
        while b"\n" in buf:
            line, buf = buf.split(b"\n", 1)
            cmd = line.rstrip(b"\r").decode("ascii", "replace")
            os.write(master, (mount.command(cmd) + "\r\n").encode("ascii"))


if __name__ == "__main__":
    main()
