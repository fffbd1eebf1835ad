#!/usr/bin/env python3
"""Writes the blank (transparent) PNG placeholders that GlobalResources.resx names.
Run from this folder: python3 make_placeholders.py"""
import struct, zlib

def size_of(name):
    for suffix, side in (("_12", 12), ("_22", 22), ("_32", 32), ("_mini", 12), ("_middle", 24), ("_lrg", 32)):
        if name.endswith(suffix):
            return side
    if name in ("male_blue", "female_pink", "silhouette_unknown", "silhouette_unknown_connectWS"):
        return 48
    if name == "Close_X_small":
        return 12
    return 16

def png(side):
    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data) & 0xffffffff)
    rows = b"".join(b"\x00" + b"\x00\x00\x00\x00" * side for _ in range(side))
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", side, side, 8, 6, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(rows)) + chunk(b"IEND", b""))

NAMES = """ArrowMoveDn ArrowMoveUp Checkmark Close_X_small EditFactCalculator EditFactErrorIcon
EditFactPencilIcon EditFactPencilIcon_32 FamilySearchComplete_12 FamilySearchInProcess_12
FamilySearchNeedInfo_12 FamilySearchRequest_12 FamilySearchUnknown_12 Filter Home Home_middle
InfoIcon Letter_icon_22 MapLocation NavStackBackButton NavStackForwardButton Pedigree_Cancel_x
Pedigree_OK_check ShowColumns ShowColumns_middle Source_record Tab_arrow TreeVaultIcon
child_nav_hollow child_nav_home child_nav_solid critical family_sm female_pink fenbera_treeMatch
generations horizontal_splitter_sm_hide horizontal_splitter_sm_show index_sm itemOptions
itemOptions_middle loading_spinner lpane_bookmark lpane_bookmark_middle lpane_bookmark_mini
lpane_history lpane_history_middle lpane_history_mini lpane_index male_blue marriage_sm people_sm
person_add person_color person_delete place_unknown place_unknown_lrg preferred print_sm
print_sm_32 priority_high priority_high_32 priority_low priority_low_32 priority_medium
priority_medium_32 publish_saveChartReport rpane_weblinks rpane_weblinks_button
rpane_weblinks_button_32 rpane_weblinks_middle silhouette_unknown silhouette_unknown_connectWS
surnames task_delete_completed task_delete_completed_32 task_new task_new_32 task_view_headers
tb_delete tb_delete_32 tb_print tb_print_disabled tb_share tb_share_disabled
vertical_splitter_sm_hide vertical_splitter_sm_show viewTree warning weblink_new
weblink_new_32""".split()

if __name__ == "__main__":
    for name in NAMES:
        with open(name + ".png", "wb") as f:
            f.write(png(size_of(name)))
